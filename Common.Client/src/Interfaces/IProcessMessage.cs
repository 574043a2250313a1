using Common.Client.Messages;

namespace Common.Client.Interfaces
{
    /// <summary>
    /// Implemented by the application: NetworkManager hands it each message received from the
    /// relay, on its listening thread.
    /// </summary>
    public interface IProcessMessage
    {
        void ProcessMessage(GenericMessage message);
    }
}
