using AppKit;
using Common.Client.Models;

namespace Common.Client.Mac.Helpers
{
    public static class ColorHelper
    {
        public static NSColor ConvertToNSColor(ArgbColor argbColor)
        {
            // Each channel from 0–255 is scaled to the 0.0–1.0 range NSColor takes.
            return NSColor.FromCalibratedRgba(argbColor.Red / 255f, argbColor.Green / 255f, argbColor.Blue / 255f, argbColor.Alpha / 255f);
        }

        public static ArgbColor ConvertToArgbColor(NSColor nsColor)
        {
            // Each component from 0.0 to 1.0 is scaled to 0–255 and truncated, so 0.5 becomes 127.
            return new ArgbColor((byte)(255*nsColor.AlphaComponent), (byte)(255 * nsColor.RedComponent), (byte)(255 * nsColor.GreenComponent),
                (byte)(255 * nsColor.BlueComponent));
        }

        // Finds a readable font color (black or white) on the given backgound color
        // using the HSP method
        public static NSColor GetReadableFontColor(ArgbColor backgroundColor) 
        {
            // Weighted brightness on the 0–255 scale; above 128 the background counts as light and
            // gets black text. Pure yellow (255,255,0) scores about 226, giving black.
            var hsp = 0.299 * backgroundColor.Red + 0.587 * backgroundColor.Green + 0.114 * backgroundColor.Blue;
            return hsp > 128 ? NSColor.Black : NSColor.White;
        }
    }
}
