/*
 * Sends the mouse position on the shared screen to a callback. Global and local AppKit monitors
 * fire on left clicks, drags and moves, and each event runs ProcessMouseMovements. That method
 * reads the cursor location and drops it unless it lies on the screen the capturer shares, has
 * moved, and the send interval has passed. It then reports the position as fractions of that
 * screen's frame.
 */
using System;
using AppKit;
using Common.Client.Interfaces;
using Common.Client.Messages;
using CoreGraphics;

namespace Common.Client.Mac.Helpers
{
    public class CaptureMouseHelper
    {
        private IScreenCapturer screenCapturer;

        // Notifies when the mouse position changes
        private readonly Action<SharerMouseMessage> mousePositionChanged;

        // Tracking mouse moves
        private CGPoint CurrentMouseLocation = new CGPoint(0, 0);
        private DateTime LastCursorPositionChanged = DateTime.MinValue;

        public CaptureMouseHelper(IScreenCapturer screenCapturer, Action<SharerMouseMessage> mousePositionChanged)
        {
            this.screenCapturer = screenCapturer;
            this.mousePositionChanged = mousePositionChanged;
            NSEvent.AddGlobalMonitorForEventsMatchingMask(
                NSEventMask.LeftMouseDown | NSEventMask.LeftMouseUp | NSEventMask.MouseMoved | NSEventMask.LeftMouseDragged,
                e => ProcessMouseMovements());
            // A local monitor must hand the event back so the app still receives it, while the
            // global monitor only observes events bound for other apps.
            NSEvent.AddLocalMonitorForEventsMatchingMask(
                NSEventMask.LeftMouseDown | NSEventMask.LeftMouseUp | NSEventMask.MouseMoved | NSEventMask.LeftMouseDragged,
                e => { ProcessMouseMovements(); return e; });
        }

        /// <summary>
        /// Looked up on every call, so it follows changes to the capturer's shared screen index.
        /// </summary>
        private NSScreen currentScreen => NSScreen.Screens[screenCapturer.CurrentScreenIndexShared];

        private void ProcessMouseMovements()
        {
            CGPoint screenLocation = NSEvent.CurrentMouseLocation;
            CGRect capturedFrame = currentScreen.Frame;

            // frequency at which we send the mouse position changed message
            var now = DateTime.UtcNow;
            // The minimum gap in milliseconds is 1000 divided by the send rate, so a rate of 20
            // allows one message per 50 ms.
            if (!capturedFrame.Contains(screenLocation) || CurrentMouseLocation.Equals(screenLocation)
            || (now - LastCursorPositionChanged).TotalMilliseconds <
          1000 / Settings.VideoSettings.SharerMousePositionSendRate)
                return;
            CurrentMouseLocation = screenLocation;
            LastCursorPositionChanged = now;
            var xPercent = (screenLocation.X - capturedFrame.Left) / capturedFrame.Width;
            // Cocoa screen Y grows upward, so 1 - yPercent measures from the top: on a frame at Y
            // 0 with height 1000, a cursor at Y 250 is sent as 0.75.
            var yPercent = (screenLocation.Y - capturedFrame.Top) / capturedFrame.Height;
            mousePositionChanged?.Invoke(new SharerMouseMessage(CursorType.Arrow, (float)xPercent, (float)(1 - yPercent)));
        }
    }
}
