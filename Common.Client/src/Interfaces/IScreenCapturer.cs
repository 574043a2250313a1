namespace Common.Client.Interfaces
{
    /// <summary>
    /// Implemented by the application: which screen is shared, and whether it is being captured.
    /// </summary>
    public interface IScreenCapturer
    {
        int CurrentScreenIndexShared { get; }
        bool IsCapturing { get; }
    }
}
