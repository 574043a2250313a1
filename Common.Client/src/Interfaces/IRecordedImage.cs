using System;

namespace Common.Client.Interfaces
{
    public interface IRecordedImage<T>
    {
        T Image { get; set; }
        byte[] RGBArray { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        DateTime Timestamp { get; set; }
        nint Cursor { get; set; }
        float MousePercentageX { get; set; }
        float MousePercentageY { get; set; }

        void ApplyCursor();
    }
}
