using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using AppKit;
using Common.Client.Interfaces;
using CoreGraphics;
using Foundation;
using Serilog;

namespace Common.Client.Mac.Helpers
{
    public class CaptureScreenHelper
    {
        private IScreenCapturer screenCapturer;
        private System.Threading.Timer captureTimer;

        // Notifies when the screen changes
        private Action<CGImage> screenChanged;

        public CaptureScreenHelper(IScreenCapturer screenCapturer, Action<CGImage> screenChanged)
        {
            this.screenCapturer = screenCapturer;
            this.screenChanged = screenChanged;
            // One-shot timer, started once assigned so that its first run can reschedule it; each
            // run reschedules itself, so captures never overlap.
            captureTimer = new System.Threading.Timer(_ => CaptureScreenshot(), null, Timeout.Infinite, Timeout.Infinite);
            captureTimer.Change(0, Timeout.Infinite);
        }

        [HandleProcessCorruptedStateExceptions]
        private void CaptureScreenshot()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                if (screenCapturer.IsCapturing)
                {
                    // The pool releases the native objects made during each capture on this timer
                    // thread, which has no pool of its own.
                    using ( new NSAutoreleasePool () ) 
                    {
                        CGImage img = ScreenshotCapture.GetScreen(screenCapturer.CurrentScreenIndexShared);
                        screenChanged?.Invoke(img);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while capturing desktop");
            }
            finally
            {
                // Screenshots can be slow, so do the calculation of the sleep time by hand

                stopwatch.Stop();
                var elapsedMs = stopwatch.ElapsedMilliseconds;
                // Frame budget minus capture time. At 30 fps the budget is 33 ms, so a 20 ms
                // capture waits 13 ms; a Framerate of zero throws here.
                var sleepTime = 1000/Settings.VideoSettings.Framerate - elapsedMs;
                if (sleepTime < 0) sleepTime = 0;
                // A capture that overran its budget is rescheduled with no delay.
                captureTimer?.Change(sleepTime, Timeout.Infinite);
            }
        }
    }
}
