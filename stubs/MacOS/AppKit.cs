// Stand-in for macOS's AppKit, not the platform itself: only the types and members that
// Common.Client.Mac calls. There is one screen, the cursors are small images of one plain colour,
// and the pointer moves only through NSEvent.MoveMouse, which macOS does not have.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSImage
    {
        private readonly CGImage image;

        public NSImage(CGImage image, CGSize size)
        {
            this.image = image;
            Size = size;
        }

        public CGSize Size { get; }

        public CGImage CGImage => image;

        public CGImage AsCGImage(ref CGRect proposedDestRect, object referenceContext, object hints)
        {
            return image;
        }
    }

    public class NSCursor
    {
        private const int Width = 8;
        private const int Height = 12;

        public static NSCursor ArrowCursor { get; } = new NSCursor(1, 0x10, new CGPoint(1, 1));
        public static NSCursor CrosshairCursor { get; } = new NSCursor(2, 0x20, new CGPoint(4, 6));
        public static NSCursor IBeamCursor { get; } = new NSCursor(3, 0x30, new CGPoint(4, 6));
        public static NSCursor ResizeUpDownCursor { get; } = new NSCursor(4, 0x40, new CGPoint(4, 6));
        public static NSCursor ResizeLeftRightCursor { get; } = new NSCursor(5, 0x50, new CGPoint(4, 6));
        public static NSCursor PointingHandCursor { get; } = new NSCursor(6, 0x60, new CGPoint(3, 1));

        private NSCursor(nint handle, byte shade, CGPoint hotSpot)
        {
            Handle = handle;
            HotSpot = hotSpot;
            var pixels = new byte[Width * Height * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = shade;
                pixels[i + 1] = (byte)(255 - shade);
                pixels[i + 2] = shade;
                pixels[i + 3] = 255;
            }
            Image = new NSImage(new CGImage(Width, Height, pixels), new CGSize(Width, Height));
        }

        public nint Handle { get; }

        /// <summary>
        /// Counted from the top left of the image, as on macOS.
        /// </summary>
        public CGPoint HotSpot { get; }

        public NSImage Image { get; }
    }

    public class NSScreen
    {
        public static NSScreen MainScreen { get; } = new NSScreen();

        public static NSScreen[] Screens { get; } = { MainScreen };

        public CGRect Frame { get; } = new CGRect(0, 0, 1440, 900);

        public Dictionary<string, object> DeviceDescription { get; } = new Dictionary<string, object> { { "NSScreenNumber", new NSNumber(1) } };
    }

    [Flags]
    public enum NSEventMask : ulong
    {
        LeftMouseDown = 1,
        LeftMouseUp = 2,
        MouseMoved = 4,
        LeftMouseDragged = 8
    }

    public class NSEvent
    {
        private static readonly List<Action<NSEvent>> globalMonitors = new List<Action<NSEvent>>();
        private static readonly List<Func<NSEvent, NSEvent>> localMonitors = new List<Func<NSEvent, NSEvent>>();

        /// <summary>
        /// Global coordinates with the origin at the bottom left of the main screen.
        /// </summary>
        public static CGPoint CurrentMouseLocation { get; private set; }

        public static void AddGlobalMonitorForEventsMatchingMask(NSEventMask mask, Action<NSEvent> handler)
        {
            lock (globalMonitors)
            {
                globalMonitors.Add(handler);
            }
        }

        public static void AddLocalMonitorForEventsMatchingMask(NSEventMask mask, Func<NSEvent, NSEvent> handler)
        {
            lock (globalMonitors)
            {
                localMonitors.Add(handler);
            }
        }

        /// <summary>
        /// Not macOS's: moves the stand-in's pointer and tells every monitor of the move.
        /// </summary>
        public static void MoveMouse(CGPoint location)
        {
            lock (globalMonitors)
            {
                CurrentMouseLocation = location;
                var mouseMoved = new NSEvent();
                globalMonitors.ForEach(monitor => monitor(mouseMoved));
                localMonitors.ForEach(monitor => monitor(mouseMoved));
            }
        }
    }

    public class NSColor
    {
        public static NSColor Black { get; } = FromCalibratedRgba(0, 0, 0, 1);
        public static NSColor White { get; } = FromCalibratedRgba(1, 1, 1, 1);

        public double RedComponent { get; private set; }
        public double GreenComponent { get; private set; }
        public double BlueComponent { get; private set; }
        public double AlphaComponent { get; private set; }

        /// <summary>
        /// Components from 0.0 to 1.0.
        /// </summary>
        public static NSColor FromCalibratedRgba(double red, double green, double blue, double alpha)
        {
            return new NSColor { RedComponent = red, GreenComponent = green, BlueComponent = blue, AlphaComponent = alpha };
        }
    }
}
