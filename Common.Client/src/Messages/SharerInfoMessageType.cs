namespace Common.Client.Messages
{
    /// <summary>
    /// Sharer info types travel as their number (1 byte).
    /// </summary>
    public enum SharerInfoMessageType : byte
    {
    }
}
