using Common.Client.Helpers;
using System;

namespace Common.Client.Messages
{
    internal class PartialMessage
    {
        private int Length = 0;
        private int CurrentSequenceRestoredNumber = 0;
        private int TotalSequenceNumber = 0;
        internal byte[] Data = null;
        internal string Sha256 = null;

        internal bool IsRestored => TotalSequenceNumber == CurrentSequenceRestoredNumber;

        internal PartialMessage(FragmentMessage fragmentMessage)
        {
            TotalSequenceNumber = fragmentMessage.TotalSequenceNumber;
            Sha256 = fragmentMessage.Sha256;
            Length = fragmentMessage.TotalLength;

            if (Length < 0 || TotalSequenceNumber <= 0 || (long)TotalSequenceNumber * 1962 < Length)
            {
                throw new InvalidOperationException("The fragment header doesn't describe a valid message!");
            }

            Data = new byte[Length];
            Restore(fragmentMessage);
        }

        internal void Restore(FragmentMessage fragmentMessage)
        {
            if (!Sha256.Equals(fragmentMessage.Sha256) || Length != fragmentMessage.TotalLength || TotalSequenceNumber != fragmentMessage.TotalSequenceNumber)
            {
                throw new InvalidOperationException("This fragment isn't for this message!");
            }

            if (fragmentMessage.SequenceNumber < 0 || fragmentMessage.SequenceNumber >= TotalSequenceNumber
                || fragmentMessage.Data == null || fragmentMessage.DataLength < 0 || fragmentMessage.DataLength > fragmentMessage.Data.Length
                || (long)fragmentMessage.SequenceNumber * 1962 + fragmentMessage.DataLength > Length)
            {
                throw new InvalidOperationException("This fragment doesn't fit in this message!");
            }

            var pos = fragmentMessage.SequenceNumber * 1962;
            Buffer.BlockCopy(fragmentMessage.Data, 0, Data, pos, fragmentMessage.DataLength);

            CurrentSequenceRestoredNumber++;
        }

        internal bool Verify()
        {
            if (!IsRestored)
            {
                throw new InvalidOperationException("Cannot verify this message as it is not restored yet!");
            }

            var sha256 = SecretHelper.ComputeSha256Hash(Data);

            return Sha256.Equals(sha256);
        }
    }
}
