using System;
using System.Text;

namespace Common.Client.Messages
{
    public class GetRoomUsernamesMessage : GenericMessage
    {
        public GetRoomUsernamesReason Reason { get; private set; }
        public string[] Usernames { get; private set; }

        /// <summary>
        /// A request carries no names (null gives an empty list); the relay's answer carries the
        /// names of the room's users.
        /// </summary>
        public GetRoomUsernamesMessage(GetRoomUsernamesReason reason, string[] usernames)
        {
            Reason = reason;
            Usernames = usernames ?? new string[0];
        }

        public override MessageType Type => MessageType.GetRoomUsernames;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // Reason (1 byte)
            // Number of usernames (2 bytes)
            // For each username: its length (2 bytes) then the UTF8 string

            var usernameBuffers = new byte[Usernames.Length][];
            int totalLength = 1 + 1 + 4 + 1 + 2;
            for (int i = 0; i < Usernames.Length; i++)
            {
                usernameBuffers[i] = Encoding.UTF8.GetBytes(Usernames[i]);
                totalLength += 2 + usernameBuffers[i].Length;
            }

            var buffer = new byte[totalLength];
            buffer[1] = (byte)MessageType.GetRoomUsernames;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = (byte)Reason;
            buffer[7] = (byte)(Usernames.Length / 256);
            buffer[8] = (byte)(Usernames.Length % 256);

            int pos = 9;
            foreach (var usernameBuffer in usernameBuffers)
            {
                buffer[pos] = (byte)(usernameBuffer.Length / 256);
                buffer[pos + 1] = (byte)(usernameBuffer.Length % 256);
                Buffer.BlockCopy(usernameBuffer, 0, buffer, pos + 2, usernameBuffer.Length);
                pos += 2 + usernameBuffer.Length;
            }

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            var reason = (GetRoomUsernamesReason)message[6];
            var usernames = new string[message[7] * 256 + message[8]];

            int pos = 9;
            for (int i = 0; i < usernames.Length; i++)
            {
                var usernameLen = message[pos] * 256 + message[pos + 1];
                usernames[i] = Encoding.UTF8.GetString(message, pos + 2, usernameLen);
                pos += 2 + usernameLen;
            }

            var getRoomUsernamesMessage = new GetRoomUsernamesMessage(reason, usernames);

            return getRoomUsernamesMessage;
        }
    }
}
