/*
 * Derives the video encoder's target size, frame and mouse rates, bitrate and key-frame interval
 * from the screen size and two settings. Init clamps the screen size to at most 1920 on each side,
 * keeping the aspect ratio, and then sets the quality and the high-quality flag. Setting either of
 * those two properties calls Reload, which recomputes every derived value from them and the stored
 * default size. Until Init runs the default size is zero, so the targets computed from it are zero
 * too.
 */
using System;
using Common.Client.Messages;
using Common.Client.Models;

namespace Common.Client.Settings
{
    public static class VideoSettings
    {
        private const int DefaultMouseSmoothRate = 5;
        /// <summary>
        /// Upper bound for either side of the encoder target; Init scales down to it, and Reload's
        /// top bitrate step starts at it.
        /// </summary>
        private const int MaxSupportedVP8WidthHeight = 1920;

        internal const bool DefaultHighQuality = true;
        /// <summary>
        /// These defaults match the values Reload picks for VeryHigh.
        /// </summary>
        internal const int DefaultFrameRate = 24;
        internal const int DefaultViewerMousePositionCaptureRate = 24;
        internal const int DefaultSharerMousePositionSendRate = 24;
        internal const VideoQualityMessage.VideoQuality DefaultQuality = VideoQualityMessage.VideoQuality.VeryHigh;

        private static VideoQualityMessage.VideoQuality _encodingVideoQuality;
        private static bool _highQuality;
        /// <summary>
        /// Starts at 5 and afterwards follows the quality chosen in Reload.
        /// </summary>
        public static int MouseSmoothRate { get; private set; } = DefaultMouseSmoothRate;
        /// <summary>
        /// Initialised from DefaultTargetWidth, which is still 0 at that point, so this stays 0
        /// until Init.
        /// </summary>
        public static int TargetWidth { get; private set; } = DefaultTargetWidth;
        public static int TargetHeight { get; private set; } = DefaultTargetHeight;
        public static int DefaultTargetWidth;
        public static int DefaultTargetHeight;
        /// <summary>
        /// Public setters let callers change these rates, but the next Reload resets them for the
        /// five listed qualities.
        /// </summary>
        public static int Framerate { get; set; } = DefaultFrameRate;
        public static int ViewerMousePositionCaptureRate { get; set; } = DefaultViewerMousePositionCaptureRate;
        public static int SharerMousePositionSendRate { get; set; } = DefaultSharerMousePositionSendRate;

        public static VideoQualityMessage.VideoQuality EncodingVideoQuality
        {
            get => _encodingVideoQuality;
            set
            {
                _encodingVideoQuality = value;
                // Any change recomputes all derived values at once.
                Reload();
            }
        }

        public static bool HighQuality
        {
            get => _highQuality;
            set
            {
                _highQuality = value;
                Reload();
            }
        }

        public static float KeyFrameInterval { get; private set; }
        public static int Bitrate { get; private set; }
        public static string DisplayName { get; set; }

        public static void Init(int defaultTargetWidth, int defaultTargetHeight)
        {
            DefaultTargetWidth = defaultTargetWidth;
            DefaultTargetHeight = defaultTargetHeight;

            // Scales the longer side to 1920 and the other in proportion, rounding up: 3840x2160
            // becomes 1920x1080, and 1080x2400 becomes 864x1920.
            if (DefaultTargetWidth > MaxSupportedVP8WidthHeight || DefaultTargetHeight > MaxSupportedVP8WidthHeight)
            {
                if (DefaultTargetWidth > DefaultTargetHeight)
                {
                    DefaultTargetHeight = (int)Math.Ceiling(DefaultTargetHeight * (float)MaxSupportedVP8WidthHeight / DefaultTargetWidth);
                    DefaultTargetWidth = MaxSupportedVP8WidthHeight;
                }
                else
                {
                    DefaultTargetWidth = (int)Math.Ceiling(DefaultTargetWidth * (float)MaxSupportedVP8WidthHeight / DefaultTargetHeight);
                    DefaultTargetHeight = MaxSupportedVP8WidthHeight;
                }
            }

            // Each of these setters already reloads; the final call recomputes once more with both
            // values in place.
            HighQuality = DefaultHighQuality;
            EncodingVideoQuality = DefaultQuality;
            Reload();
        }

        public static void Reload()
        {
            // Each side scales by the square root of the quality's numeric value over 10, so the
            // area scales with the value over 100: a value of 100 keeps the size, and 25 turns
            // 1920x1080 into 960x540.
            TargetWidth = (int)Math.Ceiling(DefaultTargetWidth * Math.Sqrt((short) EncodingVideoQuality) / 10);
            TargetHeight = (int)Math.Ceiling(DefaultTargetHeight * Math.Sqrt((short) EncodingVideoQuality) / 10);

            // Qualities without a case here, such as Automatic, leave the rates from the previous
            // call unchanged.
            switch (EncodingVideoQuality)
            {
                case VideoQualityMessage.VideoQuality.VeryHigh:
                    {
                        ViewerMousePositionCaptureRate = 24;
                        SharerMousePositionSendRate = 24;
                        MouseSmoothRate = 5;
                        Framerate = 24;
                        break;
                    }
                case VideoQualityMessage.VideoQuality.High:
                    {
                        ViewerMousePositionCaptureRate = 20;
                        SharerMousePositionSendRate = 20;
                        MouseSmoothRate = 4;
                        Framerate = 20;
                        break;
                    }
                case VideoQualityMessage.VideoQuality.Medium:
                    {
                        ViewerMousePositionCaptureRate = 16;
                        SharerMousePositionSendRate = 16;
                        MouseSmoothRate = 3;
                        Framerate = 16;
                        break;
                    }
                case VideoQualityMessage.VideoQuality.Low:
                    {
                        ViewerMousePositionCaptureRate = 12;
                        SharerMousePositionSendRate = 12;
                        MouseSmoothRate = 2;
                        Framerate = 12;
                        break;
                    }
                case VideoQualityMessage.VideoQuality.VeryLow:
                    {
                        ViewerMousePositionCaptureRate = 8;
                        SharerMousePositionSendRate = 8;
                        MouseSmoothRate = 1;
                        Framerate = 8;
                        break;
                    }
            }

            // Chosen by target width alone, in steps of 1000: a 1280-wide target gives 4,000,000
            // with HighQuality and 1,500,000 without, and widths below 640 get 400,000 either way.
            if (TargetWidth >= MaxSupportedVP8WidthHeight)
            {
                Bitrate = (HighQuality ? 8000 : 4000) * 1000;
            }
            else if (TargetWidth >= 1280)
            {
                Bitrate = (HighQuality ? 4000 : 1500) * 1000;
            }
            else if (TargetWidth >= 960)
            {
                Bitrate = (HighQuality ? 1500 : 1200) * 1000;
            }
            else if (TargetWidth >= 854)
            {
                Bitrate = (HighQuality ? 1500 : 1200) * 1000;
            }
            else if (TargetWidth >= 640)
            {
                Bitrate = (HighQuality ? 1200 : 800) * 1000;
            }
            else
            {
                Bitrate = 400 * 1000;
            }

            KeyFrameInterval = HighQuality ? 1 : 2;
        }

        internal static string GetCurrentDescription()
        {
            // Builds a multi-line summary of the current target size, rates and bitrate;
            // KeyFrameInterval and HighQuality are not included.
            return string.Format("Video settings: " + Environment.NewLine
                    + "Encoder Target {0}x{1}" + Environment.NewLine
                    + "ViewerMousePositionCaptureRate: {2}" + Environment.NewLine
                    + "SharerMousePositionSendRate: {3}" + Environment.NewLine
                    + "MouseSmoothRate: {4}" + Environment.NewLine
                    + "Framerate: {5}" + Environment.NewLine
                    + "Bitrate: {6}",
                    TargetWidth, TargetHeight, ViewerMousePositionCaptureRate, SharerMousePositionSendRate, MouseSmoothRate, Framerate, Bitrate);
        }
    }
}
