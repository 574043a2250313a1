/*
 * Snapshots an NSCursor by redrawing its image into a fresh bitmap context, so the MacCursor holds
 * its own NSImage together with the cursor's hotspot and hash code. Errors are logged rather than
 * thrown, so a MacCursor can exist with a null Image.
 */
using AppKit;
using CoreGraphics;
using System;
using Serilog;

namespace Common.Client.Mac.Models
{
    public class MacCursor
    {
        public NSImage Image { get; private set; }
        public int HashCode { get; private set; }
        public CGPoint HotSpot { get; private set; }

        /// <summary>
        /// Leaves Image null, HotSpot at the origin and HashCode zero.
        /// </summary>
        public MacCursor()
        {
        }

        public MacCursor(NSCursor cursor)
        {
            try
            {
                HashCode = cursor.GetHashCode();
                HotSpot = new CGPoint(cursor.HotSpot.X, cursor.HotSpot.Y);
                NSImage cursorImage = cursor.Image;

                var width = (int)cursorImage.Size.Width;
                var height = (int)cursorImage.Size.Height;
                var bitsPerComponent = (int)cursorImage.CGImage.BitsPerComponent;
                var bytesPerPixel = (int)(cursorImage.CGImage.BitsPerPixel / 8);
                var bytesPerRow = width * bytesPerPixel;

                var cgrect = new CGRect(new CGPoint(0f, 0.0f), new CGSize(cursorImage.Size.Width, cursorImage.Size.Height));
                CGImage cgCursorImage = cursorImage.AsCGImage(ref cgrect, null, null);

                // Set up bitmap context
                if (cgCursorImage == null)
                {
                    // Returning here leaves Image null while HashCode and HotSpot are already set;
                    // DrawCursor then fails on the null image and returns null.
                    return;
                }

                using (CGBitmapContext ctxt = new CGBitmapContext(IntPtr.Zero,
                           width,
                           height,
                           bitsPerComponent,
                           bytesPerRow,
                           cgCursorImage.ColorSpace,
                           cgCursorImage.BitmapInfo))
                {
                    try
                    {
                        ctxt.DrawImage(cgrect, cgCursorImage);
                        Image = new NSImage(ctxt.ToImage(), new CGSize(width, height));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "An error occurred copying image cursor");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while drawing cursor");
            }
        }
    }
}
