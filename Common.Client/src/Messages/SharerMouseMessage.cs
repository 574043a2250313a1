using System;

namespace Common.Client.Messages
{
    public class SharerMouseMessage : GenericMessage
    {
        public CursorType Cursor { get; private set; }
        /// <summary>
        /// Pointer position as a share of the shared screen's width, from the left.
        /// </summary>
        public float MousePercentageX { get; private set; }
        /// <summary>
        /// Pointer position as a share of the shared screen's height, from the top.
        /// </summary>
        public float MousePercentageY { get; private set; }

        public SharerMouseMessage(CursorType cursor, float mousePercentageX, float mousePercentageY)
        {
            Cursor = cursor;
            MousePercentageX = mousePercentageX;
            MousePercentageY = mousePercentageY;
        }

        public override MessageType Type => MessageType.SharerMouse;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // Cursor type (1 byte)
            // Mouse percentage X (4 bytes float)
            // Mouse percentage Y (4 bytes float)

            int totalLength = 1 + 1 + 4 + 1 + 4 + 4;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.SharerMouse;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = (byte)Cursor;
            Buffer.BlockCopy(BitConverter.GetBytes(MousePercentageX), 0, buffer, 7, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(MousePercentageY), 0, buffer, 11, 4);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            var cursor = (CursorType)message[6];
            var mousePercentageX = BitConverter.ToSingle(message, 7);
            var mousePercentageY = BitConverter.ToSingle(message, 11);

            var sharerMouseMessage = new SharerMouseMessage(cursor, mousePercentageX, mousePercentageY);

            return sharerMouseMessage;
        }
    }
}
