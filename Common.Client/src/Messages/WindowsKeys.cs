namespace Common.Client.Messages
{
    /// <summary>
    /// Keys travel as their number (4 bytes).
    /// </summary>
    public enum WindowsKeys
    {
    }
}
