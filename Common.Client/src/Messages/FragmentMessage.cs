using System;
using System.Text;

namespace Common.Client.Messages
{
    /// <summary>
    /// One piece of a message too large to travel whole. Fragment N carries the bytes from
    /// N * 1962 of the whole raw message; PartialMessage puts them back together and
    /// checks them against Sha256, the hex SHA-256 of the whole message.
    /// </summary>
    public class FragmentMessage : GenericMessage
    {
        public int TotalSequenceNumber { get; private set; }
        public int SequenceNumber { get; private set; }
        public int TotalLength { get; private set; }
        public string Sha256 { get; private set; }
        public byte[] Data { get; private set; }
        public int DataLength { get; private set; }

        public FragmentMessage(int totalSequenceNumber, int sequenceNumber, int totalLength, string sha256, byte[] data, int dataLength)
        {
            TotalSequenceNumber = totalSequenceNumber;
            SequenceNumber = sequenceNumber;
            TotalLength = totalLength;
            Sha256 = sha256;
            Data = data;
            DataLength = dataLength;
        }

        public override MessageType Type => MessageType.Fragment;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // Total sequence number (4 bytes)
            // Sequence number (4 bytes)
            // Total length of the whole message (4 bytes)
            // Data length (4 bytes)
            // Sha256 of the whole message (64 bytes ASCII hex)
            // Data (at most 1962 bytes, so a fragment is at most 2048 bytes)

            int totalLength = 1 + 1 + 4 + 4 + 4 + 4 + 4 + 64 + DataLength;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.Fragment;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(TotalSequenceNumber), 0, buffer, 6, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(SequenceNumber), 0, buffer, 10, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(TotalLength), 0, buffer, 14, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(DataLength), 0, buffer, 18, 4);
            Encoding.ASCII.GetBytes(Sha256, 0, 64, buffer, 22);
            Buffer.BlockCopy(Data, 0, buffer, 86, DataLength);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            if (message.Length < 86)
            {
                throw new ArgumentException("Message is too short.", nameof(message));
            }

            var totalSequenceNumber = BitConverter.ToInt32(message, 6);
            var sequenceNumber = BitConverter.ToInt32(message, 10);
            var totalLength = BitConverter.ToInt32(message, 14);
            var sha256 = Encoding.ASCII.GetString(message, 22, 64);

            var data = new byte[message.Length - 86];
            Buffer.BlockCopy(message, 86, data, 0, data.Length);

            var fragmentMessage = new FragmentMessage(totalSequenceNumber, sequenceNumber, totalLength, sha256, data, BitConverter.ToInt32(message, 18));

            return fragmentMessage;
        }
    }
}
