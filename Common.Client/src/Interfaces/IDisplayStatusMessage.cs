namespace Common.Client.Interfaces
{
    public interface IDisplayStatusMessage
    {
        void DisplayStatusMessage(string message, string details);
    }
}
