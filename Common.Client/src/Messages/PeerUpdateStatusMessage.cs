using System;

namespace Common.Client.Messages
{
    public class PeerUpdateStatusMessage : GenericMessage
    {
        public Guid ClientId { get; private set; }

        public bool IsConnected { get; private set; }

        public PeerUpdateStatusMessage(Guid clientId, bool isConnected)
        {
            ClientId = clientId;
            IsConnected = isConnected;
        }

        public override MessageType Type => MessageType.PeerUpdateStatus;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // IsConnected (1 byte)
            // PeerId (16 bytes)

            int totalLength = 1 + 1 + 4 + 1 + 16;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.PeerUpdateStatus;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = IsConnected ? (byte)1 : (byte)0;
            Buffer.BlockCopy(ClientId.ToByteArray(), 0, buffer, 7, 16);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            byte[] clientIdBuffer = new byte[16];
            bool isConnected = message[6] == 1;

            Buffer.BlockCopy(message, 7, clientIdBuffer, 0, 16);

            var clientId = new Guid(clientIdBuffer);

            var peerUpdateStatusMessage = new PeerUpdateStatusMessage(clientId, isConnected);

            return peerUpdateStatusMessage;
        }
    }
}
