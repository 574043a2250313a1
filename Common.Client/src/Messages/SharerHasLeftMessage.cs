using System;

namespace Common.Client.Messages
{
    public class SharerHasLeftMessage : GenericMessage
    {
        public bool WillReconnect { get; private set; }

        public string GetText()
        {
            return Lang.Translate("V1", "TheLastSharerHasLeftTheRoom") + Environment.NewLine + Lang.Translate("V1", "PleaseWaitUntilAScreenIsShared");
        }

        public SharerHasLeftMessage(bool willReconnect)
        {
            WillReconnect = willReconnect;
        }

        public override MessageType Type => MessageType.SharerHasLeft;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // willReconnect (1 byte)

            int totalLength = 1 + 1 + 4 + 1;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.SharerHasLeft;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);

            buffer[6] = (byte)(WillReconnect ? 1 : 0);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            var willReconnect = message[6] == 1;

            var sharerHasLeftMessage = new SharerHasLeftMessage(willReconnect);

            return sharerHasLeftMessage;
        }

    }
}
