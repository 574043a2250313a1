/*
 * Holds one captured frame with its pixels, size, timestamp, cursor handle and cursor position as
 * fractions.
 */
using System;
using Common.Client.Interfaces;
using Common.Client.Mac.Helpers;

namespace Common.Client.Mac.Models
{
    public class RecordedImage : IRecordedImage<AppKit.NSImage>
    {
        public AppKit.NSImage Image { get; set; }

        public byte[] RGBArray { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public DateTime Timestamp { get; set; }

        public nint Cursor { get; set; }

        public float MousePercentageX { get; set; }

        public float MousePercentageY { get; set; }

        public void ApplyCursor()
        {
            // CursorHelper.Load must have run first. The Y fraction is flipped into bottom-up
            // space, and a failed draw replaces Image with null.
            Image = CursorHelper.DrawCursor(Image, CursorHelper.ArrowCursor, MousePercentageX, 1-MousePercentageY);
        }
    }
}
