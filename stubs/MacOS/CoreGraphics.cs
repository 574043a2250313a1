// Stand-in for macOS's CoreGraphics, not the platform itself: only the types and members that
// Common.Client.Mac calls. Images are plain 32-bit pixel buffers, rows from the top, and drawing
// copies pixels scaled to the nearest one, with the origin at the bottom left.
using System;
using System.Runtime.InteropServices;
using Foundation;

namespace CoreGraphics
{
    public struct CGPoint
    {
        public double X;
        public double Y;

        public CGPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct CGSize
    {
        public double Width;
        public double Height;

        public CGSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CGRect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public CGRect(CGPoint location, CGSize size) : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public double Left => X;
        public double Top => Y;

        public bool Contains(CGPoint point)
        {
            return point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
        }
    }

    public class CGColorSpace
    {
    }

    public enum CGBitmapFlags
    {
        None
    }

    public enum CGInterpolationQuality
    {
        High
    }

    public class CGImage : IDisposable
    {
        public int Width { get; }
        public int Height { get; }
        public int BitsPerComponent { get; } = 8;
        public int BitsPerPixel { get; } = 32;
        public CGColorSpace ColorSpace { get; } = new CGColorSpace();
        public CGBitmapFlags BitmapInfo => CGBitmapFlags.None;
        public int BytesPerRow { get; }
        /// <summary>
        /// Height rows of BytesPerRow bytes from the top, each starting with Width pixels of 4 bytes.
        /// </summary>
        public byte[] Pixels { get; }

        public CGImage(int width, int height, byte[] pixels) : this(width, height, pixels, width * 4)
        {
        }

        public CGImage(int width, int height, byte[] pixels, int bytesPerRow)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
            BytesPerRow = bytesPerRow;
        }

        /// <summary>
        /// A native image: nothing native is reached here, so it holds no pixels.
        /// </summary>
        public CGImage(IntPtr handle) : this(0, 0, new byte[0])
        {
        }

        public CGDataProvider DataProvider => new CGDataProvider(Pixels);

        /// <summary>
        /// The pixels are managed: nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CGDataProvider
    {
        private readonly byte[] pixels;

        public CGDataProvider(byte[] pixels)
        {
            this.pixels = pixels;
        }

        /// <summary>
        /// The copy lives in unmanaged memory, freed when the NSData is disposed.
        /// </summary>
        public NSData CopyData()
        {
            IntPtr bytes = Marshal.AllocHGlobal(Math.Max(pixels.Length, 1));
            Marshal.Copy(pixels, 0, bytes, pixels.Length);
            return new NSData(bytes);
        }
    }

    public class CGBitmapContext : IDisposable
    {
        private readonly int width;
        private readonly int height;
        private readonly byte[] pixels;

        public CGInterpolationQuality InterpolationQuality { get; set; }

        public CGBitmapContext(IntPtr data, int width, int height, int bitsPerComponent, int bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
            for (int y = 0; data != IntPtr.Zero && y < height; y++)
            {
                Marshal.Copy(data + y * bytesPerRow, pixels, y * width * 4, width * 4);
            }
        }

        /// <summary>
        /// Copies the image scaled into rect, taking for each pixel the nearest one of the image.
        /// </summary>
        public void DrawImage(CGRect rect, CGImage image)
        {
            for (int y = 0; y < height; y++)
            {
                // Rect coordinates count from the bottom, buffer rows from the top
                double fromBottom = height - y - 0.5;
                for (int x = 0; x < width; x++)
                {
                    var point = new CGPoint(x + 0.5, fromBottom);
                    if (!rect.Contains(point))
                    {
                        continue;
                    }
                    int sourceX = (int)((point.X - rect.X) / rect.Width * image.Width);
                    int sourceY = image.Height - 1 - (int)((point.Y - rect.Y) / rect.Height * image.Height);
                    Buffer.BlockCopy(image.Pixels, sourceY * image.BytesPerRow + sourceX * 4, pixels, (y * width + x) * 4, 4);
                }
            }
        }

        public CGImage ToImage()
        {
            return new CGImage(width, height, (byte[])pixels.Clone());
        }

        public void Dispose()
        {
        }
    }
}
