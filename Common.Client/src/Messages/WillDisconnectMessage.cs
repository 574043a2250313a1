using System;

namespace Common.Client.Messages
{
    public class WillDisconnectMessage : GenericMessage
    {
        public WillDisconnectMessage()
        {

        }

        public override MessageType Type => MessageType.P2PWillDisconnect;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)

            int totalLength = 1 + 1 + 4 + 1;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.P2PWillDisconnect;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            var willDisconnectMessage = new WillDisconnectMessage();

            return willDisconnectMessage;
        }
    }
}
