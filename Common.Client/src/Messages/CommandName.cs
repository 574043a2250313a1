namespace Common.Client.Messages
{
    /// <summary>
    /// Commands travel as their number (1 byte).
    /// </summary>
    public enum CommandName : byte
    {
    }
}
