using AppKit;
using CoreGraphics;

namespace Common.Client.Mac.Helpers
{
    public static class Mouse
    {
        /// <summary>
        /// Global coordinates with the origin at the bottom left of the main screen.
        /// </summary>
        public static CGPoint GetCurrentMousePosition()
        {
            return NSEvent.CurrentMouseLocation;
        }
    }
}
