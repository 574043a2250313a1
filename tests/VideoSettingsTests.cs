using System.Globalization;
using Common.Client.Helpers;
using Common.Client.Messages;
using Common.Client.Settings;
using Xunit;

namespace Common.Client.Tests
{
    public class VideoSettingsTests
    {
        [Fact]
        public void Init_ScalesLargeScreenAndDerivesRates()
        {
            VideoSettings.Init(3840, 2160);

            Assert.Equal((1920, 1080), (VideoSettings.TargetWidth, VideoSettings.TargetHeight));
            Assert.Equal((24, 24, 24, 5), (VideoSettings.Framerate, VideoSettings.SharerMousePositionSendRate, VideoSettings.ViewerMousePositionCaptureRate, VideoSettings.MouseSmoothRate));
            Assert.Equal(8000 * 1000, VideoSettings.Bitrate);
            Assert.Equal(1, VideoSettings.KeyFrameInterval);
            Assert.Contains("Encoder Target 1920x1080", VideoSettings.GetCurrentDescription());

            VideoSettings.Init(2160, 3840);
            Assert.Equal((1080, 1920), (VideoSettings.TargetWidth, VideoSettings.TargetHeight));
        }

        [Fact]
        public void Quality_ScalesTargetSizeByShareOfPixels()
        {
            VideoSettings.Init(1920, 1080);

            VideoSettings.EncodingVideoQuality = VideoQualityMessage.VideoQuality.Low;
            Assert.Equal((960, 540), (VideoSettings.TargetWidth, VideoSettings.TargetHeight));
            Assert.Equal((12, 2), (VideoSettings.Framerate, VideoSettings.MouseSmoothRate));
            Assert.Equal(1500 * 1000, VideoSettings.Bitrate);

            VideoSettings.HighQuality = false;
            Assert.Equal(1200 * 1000, VideoSettings.Bitrate);
            Assert.Equal(2, VideoSettings.KeyFrameInterval);

            VideoSettings.EncodingVideoQuality = VideoQualityMessage.VideoQuality.Automatic;
            Assert.Equal((0, 12), (VideoSettings.TargetWidth, VideoSettings.Framerate));
            Assert.Equal(400 * 1000, VideoSettings.Bitrate);

            VideoSettings.Init(1920, 1080);
        }

        [Fact]
        public void ConvertNbBytesIntoReadableString_UsesSteppedUnits()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("-5 bytes", ConvertHelper.ConvertNbBytesIntoReadableString(-5));
            Assert.Equal("999 bytes", ConvertHelper.ConvertNbBytesIntoReadableString(999));
            Assert.Equal("1.5 Kb", ConvertHelper.ConvertNbBytesIntoReadableString(1500));
            Assert.Equal("2.35 Mb", ConvertHelper.ConvertNbBytesIntoReadableString(2_345_678));
            Assert.Equal("3 Gb", ConvertHelper.ConvertNbBytesIntoReadableString(3_000_000_000));
            Assert.Equal("1.235 Tb", ConvertHelper.ConvertNbBytesIntoReadableString(1_234_567_890_123));
        }
    }
}
