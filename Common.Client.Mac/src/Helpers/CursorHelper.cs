/*
 * Maps cursor types to native macOS cursor handles and draws a cursor image onto a captured frame.
 * Load must run before ArrowCursor is used, since it builds that cached MacCursor. The dictionary
 * sends most types to the arrow handle and only a few to matching system cursors. DrawCursor
 * places a MacCursor at fractional coordinates in bottom-up Core Graphics space and returns a new
 * image or null.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Common.Client.Mac.Models;
using CoreGraphics;
using Foundation;
using Serilog;

namespace Common.Client.Mac.Helpers
{
    public static class CursorHelper
    {
        public static bool IsLoaded { get; private set; }
        public static MacCursor ArrowCursor;

        /// <summary>
        /// Repeated calls keep the first ArrowCursor, and IsLoaded is set whether or not this call
        /// built it.
        /// </summary>
        public static void Load()
        {
            if (!IsLoaded)
            {
                ArrowCursor = new MacCursor(NSCursor.ArrowCursor);
            }
            IsLoaded = true;
        }

        /// <summary>
        /// Built when the class is first used, reading each system cursor's handle at that moment.
        /// </summary>
        private static Dictionary<CursorType, nint> windowsToMacCursorDict = new Dictionary<CursorType, nint>
        {
            {CursorType.Arrow, NSCursor.ArrowCursor.Handle},
            {CursorType.AppStarting, NSCursor.ArrowCursor.Handle},
            {CursorType.Cross, NSCursor.CrosshairCursor.Handle},
            {CursorType.IBeam, NSCursor.IBeamCursor.Handle},
            {CursorType.No, NSCursor.ArrowCursor.Handle},
            {CursorType.SizeAll, NSCursor.ArrowCursor.Handle},
            {CursorType.SizeNeSw, NSCursor.ArrowCursor.Handle},
            {CursorType.SizeNs, NSCursor.ResizeUpDownCursor.Handle},
            {CursorType.SizeNwSe, NSCursor.ArrowCursor.Handle},
            {CursorType.SizeWe, NSCursor.ResizeLeftRightCursor.Handle},
            {CursorType.UpArrow, NSCursor.ArrowCursor.Handle},
            {CursorType.Wait, NSCursor.ArrowCursor.Handle},
            {CursorType.Help, NSCursor.ArrowCursor.Handle},
            {CursorType.NWPen, NSCursor.ArrowCursor.Handle},
            {CursorType.Person, NSCursor.ArrowCursor.Handle},
            {CursorType.Pin, NSCursor.ArrowCursor.Handle},
            {CursorType.Alternate, NSCursor.ArrowCursor.Handle},
            {CursorType.DragLink, NSCursor.ArrowCursor.Handle},
            {CursorType.DragCopy, NSCursor.ArrowCursor.Handle},
            {CursorType.DragMove, NSCursor.ArrowCursor.Handle},
            {CursorType.DragNo, NSCursor.ArrowCursor.Handle},
            {CursorType.LocationSelect, NSCursor.ArrowCursor.Handle},
            {CursorType.Person2, NSCursor.ArrowCursor.Handle},
            {CursorType.ScrollAll, NSCursor.ArrowCursor.Handle},
            {CursorType.ScrollNs, NSCursor.ArrowCursor.Handle},
            {CursorType.ScrollWe, NSCursor.ArrowCursor.Handle},
            {CursorType.Link, NSCursor.PointingHandCursor.Handle}
        };

        public static nint GetNSCursor(CursorType windowsCursor)
        {
            // The Dictionary indexer throws KeyNotFoundException for a type with no entry here.
            return windowsToMacCursorDict[windowsCursor];
        }

        /// <summary>
        /// Returns null when the frame has no CGImage, when the cursor cannot be rendered, or when
        /// any step throws; failures are logged and never rethrown.
        /// </summary>
        public static NSImage DrawCursor(NSImage image, MacCursor cursor, float mousePercentageX, float mousePercentageY)
        {
            if (image == null || image.CGImage == null)
            {
                return null;
            }

            NSImage result = null;

            try
            {
                NSImage cursorImage = cursor.Image;
                // Fractions are scaled by the NSImage size, then shifted so the hotspot, not the
                // corner, lands on the point. Y counts up from the bottom, so the rect's bottom
                // edge sits (height - HotSpot.Y) below the point: at 0.5, 0.5 on 1920x1080 with a
                // 32x32 cursor and hotspot (4,4), the rect starts at (956, 512).
                CGPoint cursorLocationInScreenPixels = new CGPoint(mousePercentageX * image.Size.Width,
                    mousePercentageY * image.Size.Height);
                cursorLocationInScreenPixels.X -= cursor.HotSpot.X;
                cursorLocationInScreenPixels.Y -= cursorImage.Size.Height - cursor.HotSpot.Y;

                var screenMouseRect =
                    new CGRect(cursorLocationInScreenPixels, new CGSize(cursorImage.Size.Width, cursorImage.Size.Height));

                // Set up bitmap context
                var width = (int)image.CGImage.Width;
                var height = (int)image.CGImage.Height;
                var bitsPerComponent = (int)image.CGImage.BitsPerComponent;
                var bytesPerPixel = (int)(image.CGImage.BitsPerPixel / bitsPerComponent);
                var bytesPerRow = width * bytesPerPixel;

                CGImage nCursorImage = cursorImage.AsCGImage(ref screenMouseRect, null, null);
                if (nCursorImage == null)
                {
                    return null;
                }
                var screenRect = new CGRect(0, 0, image.CGImage.Width, image.CGImage.Height);

                // Draw the image to the screen with our mouse cursor info
                using (CGBitmapContext ctxt = new CGBitmapContext(IntPtr.Zero, width, height, bitsPerComponent,
                           bytesPerRow, image.CGImage.ColorSpace, image.CGImage.BitmapInfo))
                {
                    try
                    {
                        // The frame is drawn first so the cursor lands on top, all in a fresh
                        // context buffer that leaves the source frame untouched.
                        ctxt.DrawImage(screenRect, image.CGImage);
                        ctxt.DrawImage(screenMouseRect, nCursorImage);
                        result = new NSImage(ctxt.ToImage(), new CGSize(width, height));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "An error occurred while drawing cursor to image");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while drawing cursor");
            }

            return result;
        }
    }
}
