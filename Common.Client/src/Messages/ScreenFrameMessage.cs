using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ScreenFrameMessage : GenericMessage
    {
        public int FrameLength { get; private set; }
        public DateTime SentTime { get; private set; }
        public byte[] Data { get; private set; }
        public bool IsKeyFrame { get; private set; }
        public long KeyFrameId { get; private set; } = 0;
        public long FrameId { get; private set; } = 0;

        public ScreenFrameMessage(int length, long frameId, bool isKeyFrame, long keyFrameId, DateTime sentTime, byte[] data)
        {
            FrameLength = length;
            FrameId = frameId;
            IsKeyFrame = isKeyFrame;
            KeyFrameId = keyFrameId;
            SentTime = sentTime;
            Data = data;
        }

        public override MessageType Type => MessageType.ScreenFrame;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 bytes - low)
            // Message type number (1 bytes - high)
            // Message length (4 bytes - low)
            // Frame Id (Long for the timestamp) - 8 bytes
            // IsKeyFrame (Boolean) - 1 byte
            // Key FrameId (Long for the timestamp) - 8 bytes
            // Sent time - 8 bytes
            // Frame data

            var sentTime = BitConverter.GetBytes(SentTime.Ticks);

            int totalLength = 1 + 1 + 4 + 8 + 1 + 8 + 8 + FrameLength;
            byte[] bytes = new byte[totalLength];

            bytes[1] = (byte)MessageType.ScreenFrame;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, bytes, 2, 4);

            // FrameId
            Buffer.BlockCopy(BitConverter.GetBytes(FrameId), 0, bytes, 6, 8);

            // IsKeyFrame
            bytes[14] = IsKeyFrame ? (byte)1 : (byte)0;

            // Key FrameId
            Buffer.BlockCopy(BitConverter.GetBytes(KeyFrameId), 0, bytes, 15, 8);

            // Sent time
            Buffer.BlockCopy(sentTime, 0, bytes, 23, 8);

            // Data
            Buffer.BlockCopy(Data, 0, bytes, 31, FrameLength);

            return bytes;
        }

        public static int GetFrameLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 2) - (1 + 1 + 4 + 8 + 1 + 8 + 8);
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            int frameLength = GetFrameLength(message);

            if (frameLength < 0 || frameLength > message.Length - 31)
            {
                throw new ArgumentException("The frame length doesn't match the message size.", nameof(message));
            }

            byte[] data = new byte[frameLength];

            var frameId = BitConverter.ToInt64(message, 6);
            var isKeyFrame = message[14] == 1;
            var keyFrameId = BitConverter.ToInt64(message, 15);

            var sentTicks = BitConverter.ToInt64(message, 23);
            Buffer.BlockCopy(message, 31, data, 0, frameLength);

            DateTime sentTime = new DateTime(sentTicks);

            var screenFrameMessage = new ScreenFrameMessage(frameLength, frameId, isKeyFrame, keyFrameId, sentTime, data);

            return screenFrameMessage;
        }
    }
}
