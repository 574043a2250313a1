namespace Common.Client.Messages
{
    public static class VideoQualityMessage
    {
        /// <summary>
        /// Each number is the share of the pixels kept, in percent; VideoSettings.Reload scales
        /// both sides by its square root.
        /// </summary>
        public enum VideoQuality
        {
            Automatic = 0,
            VeryHigh = 100,
            High = 75,
            Medium = 50,
            Low = 25,
            VeryLow = 10
        }
    }
}
