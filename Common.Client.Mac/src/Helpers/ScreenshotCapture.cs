/*
 * Captures a screen as a CGImage and scales it to the configured target size. GetScreen maps a
 * screen index to its display ID and calls CGDisplayCreateImage through P/Invoke. It redraws the
 * capture at TargetWidth x TargetHeight when the sizes differ. AppendMouseCursor draws the system
 * arrow over a copy of an image's pixels.
 */
using System;
using System.Runtime.InteropServices;
using AppKit;
using Common.Client.Mac.Models;
using CoreGraphics;
using Foundation;
using Serilog;

namespace Common.Client.Mac.Helpers
{
    public static class ScreenshotCapture
    {
        public static CGImage GetScreen(int screenIndex)
        {
            // NSScreenNumber in the screen's device description is its Core Graphics display ID;
            // an index past the end of Screens throws.
            CGImage image = CreateImage(((NSNumber)NSScreen.Screens[screenIndex].DeviceDescription["NSScreenNumber"]).UInt32Value);

            var size = new CGSize(image.Width, image.Height);

            // Any mismatch redraws the whole capture at the target size without keeping the aspect
            // ratio: a 2880x1800 capture with a 1920x1080 target is squeezed to 16:9.
            if ((int)size.Width != Settings.VideoSettings.TargetWidth ||
                (int)size.Height != Settings.VideoSettings.TargetHeight)
            {
                size.Width = Settings.VideoSettings.TargetWidth;
                size.Height = Settings.VideoSettings.TargetHeight;

                // Set up bitmap context
                var width = Settings.VideoSettings.TargetWidth;
                var height = Settings.VideoSettings.TargetHeight;
                var bitsPerComponent = (int)image.BitsPerComponent;
                var bytesPerPixel = (int)(image.BitsPerPixel / bitsPerComponent);
                var bytesPerRow = width * bytesPerPixel;
                using (CGBitmapContext ctxt = new CGBitmapContext(IntPtr.Zero, width, height, bitsPerComponent,
                           bytesPerRow, image.ColorSpace, image.BitmapInfo))
                {
                    ctxt.InterpolationQuality = CGInterpolationQuality.High;
                    try
                    {
                        ctxt.DrawImage(new CGRect(0, 0, size.Width, size.Height), image);
                        CGImage scaled = ctxt.ToImage();
                        // The original is disposed only after the scaled copy exists; if drawing
                        // throws, the unscaled capture is returned.
                        image.Dispose();
                        image = scaled;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "An error occurred while resizing image");
                    }
                }
            }

            return image;
        }

        [DllImport("/System/Library/Frameworks/ApplicationServices.framework/Versions/A/Frameworks/CoreGraphics.framework/CoreGraphics",
            EntryPoint = "CGDisplayCreateImage")]
        static extern IntPtr CGDisplayCreateImage(uint displayId);

        [DllImport("/System/Library/Frameworks/ApplicationServices.framework/Versions/A/Frameworks/CoreGraphics.framework/CoreGraphics",
            EntryPoint = "CFRelease")]
        static extern void CFRelease(IntPtr handle);
        
        /// <summary>
        /// The finally releases the reference CGDisplayCreateImage handed back, whether or not
        /// wrapping it succeeds.
        /// </summary>
        private static CGImage CreateImage(uint displayId)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = CGDisplayCreateImage(displayId);
                return new CGImage(handle);
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    CFRelease(handle);
                }
            }
        }

        public static CGImage AppendMouseCursor(CGImage cgimage)
        {
            CGPoint cursorLocationInScreenPixels = Mouse.GetCurrentMousePosition();
                
            // Make sure to use the arrow cursor in mac if getting null pointer exceptions cursor if you are using soley windows cursors!
            NSImage cursorImage = NSCursor.ArrowCursor.Image;

            var width = (int)cgimage.Width;
            var height = (int)cgimage.Height;
            var bitsPerComponent = (int)cgimage.BitsPerComponent;
            // A capture's rows may be padded past its pixels
            var bytesPerRow = (int)cgimage.BytesPerRow;

            CGImage dataWithMouseCursor = null;
            // The context draws over a copy of the pixel data, so the source image is left
            // unchanged. The copy is kept until the context is done with it.
            using (NSData data = cgimage.DataProvider.CopyData())
            using (CGBitmapContext ctxt = new CGBitmapContext(data.Bytes, width, height, bitsPerComponent,
                       bytesPerRow, cgimage.ColorSpace, cgimage.BitmapInfo))
            {
                try
                {
                    // The arrow is drawn at its own size with its lower-left corner at the mouse
                    // position; if drawing throws, null is returned.
                    var screenMouseRect = new CGRect(cursorLocationInScreenPixels, cursorImage.Size);
                    ctxt.DrawImage(screenMouseRect, cursorImage.AsCGImage(ref screenMouseRect, null, null));
                    dataWithMouseCursor = ctxt.ToImage();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An error occurred while resizing image");
                }
            }

            return dataWithMouseCursor;
        }
    }
}
