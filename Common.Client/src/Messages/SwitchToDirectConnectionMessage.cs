using System;

namespace Common.Client.Messages
{
    public class SwitchToDirectConnectionMessage : GenericMessage
    {
        public bool DoSwitch { get; private set; }

        public SwitchToDirectConnectionMessage(bool doSwitch)
        {
            DoSwitch = doSwitch;
        }

        public override MessageType Type => MessageType.SwitchToDirectConnection;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // DoSwitch (1 byte)

            int totalLength = 1 + 1 + 4 + 1;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.SwitchToDirectConnection;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = DoSwitch ? (byte)1 : (byte)0;

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            bool doSwitch = message[6] == 1;

            var switchToDirectConnectionMessage = new SwitchToDirectConnectionMessage(doSwitch);

            return switchToDirectConnectionMessage;
        }
    }
}
