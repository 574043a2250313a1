namespace Common.Client.Interfaces
{
    public interface IDisplayChatMessage
    {
        void DisplayChatMessage(string username, string message, bool isOwnMessage);
    }
}
