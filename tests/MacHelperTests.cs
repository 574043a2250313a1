using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using AppKit;
using Common.Client.Interfaces;
using Common.Client.Mac.Helpers;
using Common.Client.Mac.Models;
using Common.Client.Messages;
using Common.Client.Models;
using CoreGraphics;
using Foundation;
using Xunit;

namespace Common.Client.Tests
{
    public class MacHelperTests
    {
        private class SharedScreen : IScreenCapturer
        {
            public int CurrentScreenIndexShared => 0;
            public bool IsCapturing => true;
        }

        [Fact]
        public void Fingerprint_IsHashOfMachineAndOptionallyUser()
        {
            var systemInfo = new SystemInfoHelperMac();
            string expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "-" + systemInfo.GetMachineGuid())));

            string fingerprint = new FingerprintHelperMac().Get(false);
            Assert.Equal(expected, fingerprint);
            Assert.Equal(64, fingerprint.Length);
            Assert.NotEqual(fingerprint, new FingerprintHelperMac().Get(true));
            Assert.Equal((1440, 900, 1), (systemInfo.GetMainScreenWidth(), systemInfo.GetMainScreenHeight(), systemInfo.GetNumberOfMonitors()));
        }

        [Fact]
        public void PointerMoves_OnSharedScreenBecomeMouseMessagesAtMostAtSendRate()
        {
            var messages = new List<SharerMouseMessage>();
            new CaptureMouseHelper(new SharedScreen(), messages.Add);

            NSEvent.MoveMouse(new CGPoint(360, 225));
            var message = Assert.Single(messages);
            Assert.Equal((CursorType.Arrow, 0.25f, 0.75f), (message.Cursor, message.MousePercentageX, message.MousePercentageY));

            NSEvent.MoveMouse(new CGPoint(720, 450));
            Thread.Sleep(100);
            NSEvent.MoveMouse(new CGPoint(2000, 450));
            NSEvent.MoveMouse(new CGPoint(360, 225));
            Assert.Single(messages);

            Thread.Sleep(100);
            NSEvent.MoveMouse(new CGPoint(720, 450));
            Assert.Equal(2, messages.Count);
            Assert.Equal((0.5f, 0.5f), (messages[1].MousePercentageX, messages[1].MousePercentageY));
        }

        private static NSImage Frame(int width, int height)
        {
            return new NSImage(new CGImage(width, height, new byte[width * height * 4]), new CGSize(width, height));
        }

        private static bool IsCursorPixel(CGImage image, int x, int rowFromTop)
        {
            byte[] cursorPixel = NSCursor.ArrowCursor.Image.CGImage.Pixels[..4];
            return image.Pixels.AsSpan((rowFromTop * image.Width + x) * 4, 4).SequenceEqual(cursorPixel);
        }

        [Fact]
        public void DrawCursor_PutsCursorHotSpotOnPointer()
        {
            CursorHelper.Load();
            // The arrow placeholder is 8x12 with its hot spot at 1,1 from its top left
            NSImage result = CursorHelper.DrawCursor(Frame(100, 80), CursorHelper.ArrowCursor, 0.5f, 0.5f);

            Assert.Equal((100, 80), (result.CGImage.Width, result.CGImage.Height));
            Assert.True(IsCursorPixel(result.CGImage, 49, 39));
            Assert.True(IsCursorPixel(result.CGImage, 56, 50));
            Assert.False(IsCursorPixel(result.CGImage, 48, 39));
            Assert.False(IsCursorPixel(result.CGImage, 49, 38));
            Assert.False(IsCursorPixel(result.CGImage, 57, 50));
            Assert.False(IsCursorPixel(result.CGImage, 56, 51));

            Assert.Null(CursorHelper.DrawCursor(null, CursorHelper.ArrowCursor, 0.5f, 0.5f));
            Assert.Null(CursorHelper.DrawCursor(Frame(100, 80), new MacCursor(), 0.5f, 0.5f));
        }

        [Fact]
        public void RecordedImage_TakesTopDownPercentages()
        {
            CursorHelper.Load();
            var recorded = new RecordedImage { Image = Frame(100, 80), MousePercentageX = 0.5f, MousePercentageY = 0.25f };

            recorded.ApplyCursor();

            // The hot spot lands 20 pixels from the top
            Assert.True(IsCursorPixel(recorded.Image.CGImage, 49, 19));
            Assert.False(IsCursorPixel(recorded.Image.CGImage, 49, 18));
        }

        [Fact]
        public void AppendMouseCursor_DrawsCursorCornerAtPointer()
        {
            NSEvent.MoveMouse(new CGPoint(10, 20));

            CGImage result = ScreenshotCapture.AppendMouseCursor(Frame(100, 80).CGImage);

            Assert.True(IsCursorPixel(result, 10, 59));
            Assert.True(IsCursorPixel(result, 17, 48));
            Assert.False(IsCursorPixel(result, 10, 60));
            Assert.False(IsCursorPixel(result, 10, 47));

            // A capture whose rows are padded past its pixels keeps its layout
            byte[] padded = new byte[80 * 416];
            padded[5 * 416 + 90 * 4] = 0xFF;
            result = ScreenshotCapture.AppendMouseCursor(new CGImage(100, 80, padded, 416));
            Assert.Equal(0xFF, result.Pixels[(5 * 100 + 90) * 4]);
        }

        [Fact]
        public void GetNSCursor_MapsCursorTypes()
        {
            Assert.Equal(NSCursor.PointingHandCursor.Handle, CursorHelper.GetNSCursor(CursorType.Link));
            Assert.Equal(NSCursor.IBeamCursor.Handle, CursorHelper.GetNSCursor(CursorType.IBeam));
            Assert.Equal(NSCursor.ArrowCursor.Handle, CursorHelper.GetNSCursor(CursorType.Wait));
        }

        [Fact]
        public void Colors_ConvertAndGetReadableFontColor()
        {
            NSColor color = ColorHelper.ConvertToNSColor(new ArgbColor(255, 255, 0, 51));
            Assert.Equal((1.0, 0.0, 0.2, 1.0), (Math.Round(color.RedComponent, 3), color.GreenComponent, Math.Round(color.BlueComponent, 3), color.AlphaComponent));

            ArgbColor argb = ColorHelper.ConvertToArgbColor(NSColor.FromCalibratedRgba(1, 0.5, 0, 1));
            Assert.Equal((255, 255, 127, 0), (argb.Alpha, argb.Red, argb.Green, argb.Blue));

            Assert.Same(NSColor.Black, ColorHelper.GetReadableFontColor(new ArgbColor(255, 255, 255, 0)));
            Assert.Same(NSColor.White, ColorHelper.GetReadableFontColor(new ArgbColor(255, 0, 0, 139)));
        }

        [Fact]
        public void GetFilePathWithoutPrefix_StripsOnlyFileScheme()
        {
            Assert.Equal("/Users/me/My Filé.txt", PathHelper.GetFilePathWithoutPrefix(new NSUrl("file:///Users/me/My%20Fil%C3%A9.txt")));
            Assert.Equal("https://host/file", PathHelper.GetFilePathWithoutPrefix(new NSUrl("https://host/file")));
        }
    }
}
