/*
 * Serializes and parses a viewer connection request with a fixed 22-byte header followed by five
 * UTF-8 strings. In the header, byte 0 stays zero, byte 1 is the message type, bytes 2 to 5 hold
 * the total length, byte 6 is protocol version 2, and bytes 7 to 16 hold five two-byte string
 * lengths. Byte 17 is the role and bytes 18 to 21 the user id. The strings follow back to back in
 * the order room id, username, computer name, password, machine id, and GetRawMessage and
 * GetMessage must keep this order and these offsets in step.
 */
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ViewerConnectionMessage : GenericMessage
    {
        public string RoomId { get; private set; }
        public string Username { get; private set; }
        public int UserId { get; private set; }
        public string MachineId { get; private set; }
        public string ComputerName { get; private set; }
        public string Password { get; private set; }
        public byte Role { get; private set; }

        public ViewerConnectionMessage(string roomId, string username, int userId, string machineId, string computerName, string password, byte role)
        {
            this.RoomId = roomId;
            this.Username = username;
            this.UserId = userId;
            this.MachineId = machineId;
            this.ComputerName = computerName;
            this.Password = password;
            this.Role = role;
        }

        public override MessageType Type { get { return MessageType.ViewerConnection; } }

        public override byte[] GetRawMessage()
        {
            byte[] roomIdBytes = Encoding.UTF8.GetBytes(RoomId);
            byte[] usernameBytes = Encoding.UTF8.GetBytes(Username);
            byte[] computerNameBytes = Encoding.UTF8.GetBytes(ComputerName);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(Password);
            byte[] machineIdBytes = Encoding.UTF8.GetBytes(MachineId);

            // The constants add up to the 22-byte header, so a room id of "ab" with all other
            // strings empty gives 24 bytes.
            int messageLength = 4 + 4 + 4 + 4 + 4 + 2 + roomIdBytes.Length + usernameBytes.Length + computerNameBytes.Length + passwordBytes.Length + machineIdBytes.Length;

            byte[] rawMessage = new byte[messageLength];
            rawMessage[1] = (byte)MessageType.ViewerConnection;
            // BitConverter writes in the host's byte order, unlike the string lengths below, which
            // are stored high byte first.
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, rawMessage, 2, 4);
            // ParseProtocolVersion reads this byte back.
            rawMessage[6] = 2;

            // Each length is split into a high and a low byte, so 300 becomes 1 and 44. The byte
            // casts keep only the low eight bits, so two bytes can represent lengths up to 65535.
            rawMessage[7] = (byte)(roomIdBytes.Length / 256);
            rawMessage[8] = (byte)(roomIdBytes.Length % 256);
            rawMessage[9] = (byte)(usernameBytes.Length / 256);
            rawMessage[10] = (byte)(usernameBytes.Length % 256);
            rawMessage[11] = (byte)(computerNameBytes.Length / 256);
            rawMessage[12] = (byte)(computerNameBytes.Length % 256);
            rawMessage[13] = (byte)(passwordBytes.Length / 256);
            rawMessage[14] = (byte)(passwordBytes.Length % 256);
            rawMessage[15] = (byte)(machineIdBytes.Length / 256);
            rawMessage[16] = (byte)(machineIdBytes.Length % 256);

            rawMessage[17] = Role;

            Buffer.BlockCopy(BitConverter.GetBytes(UserId), 0, rawMessage, 18, 4);
            // Each string's offset is 22 plus the lengths of the strings before it, because no
            // separators are written.
            Buffer.BlockCopy(roomIdBytes, 0, rawMessage, 22, roomIdBytes.Length);
            Buffer.BlockCopy(usernameBytes, 0, rawMessage, 22 + roomIdBytes.Length, usernameBytes.Length);
            Buffer.BlockCopy(computerNameBytes, 0, rawMessage, 22 + roomIdBytes.Length + usernameBytes.Length, computerNameBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, rawMessage, 22 + roomIdBytes.Length + usernameBytes.Length + computerNameBytes.Length, passwordBytes.Length);
            Buffer.BlockCopy(machineIdBytes, 0, rawMessage, 22 + roomIdBytes.Length + usernameBytes.Length + computerNameBytes.Length + passwordBytes.Length, machineIdBytes.Length);

            return rawMessage;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (message.Length < 22)
            {
                throw new ArgumentException("Message is too short.", nameof(message));
            }

            // The user id is read in host byte order, matching how GetRawMessage wrote it.
            int userId = BitConverter.ToInt32(message, 18);
            int roomIdLength = message[7] * 256 + message[8];
            int usernameLength = message[9] * 256 + message[10];
            int computerNameLength = message[11] * 256 + message[12];
            int passwordLength = message[13] * 256 + message[14];
            int machineIdLength = message[15] * 256 + message[16];

            // This check keeps every GetString call below inside the array. Bytes past the
            // declared strings are ignored, and neither the total-length field nor the type byte
            // is consulted.
            if (22 + roomIdLength + usernameLength + computerNameLength + passwordLength + machineIdLength > message.Length)
            {
                throw new ArgumentException("Message field lengths exceed the message size.", nameof(message));
            }

            string roomId = Encoding.UTF8.GetString(message, 22, roomIdLength);
            string username = Encoding.UTF8.GetString(message, 22 + roomIdLength, usernameLength);
            string computerName = Encoding.UTF8.GetString(message, 22 + roomIdLength + usernameLength, computerNameLength);
            string password = Encoding.UTF8.GetString(message, 22 + roomIdLength + usernameLength + computerNameLength, passwordLength);
            string machineId = Encoding.UTF8.GetString(message, 22 + roomIdLength + usernameLength + computerNameLength + passwordLength, machineIdLength);
            byte role = message[17];

            return new ViewerConnectionMessage(roomId, username, userId, machineId, computerName, password, role);
        }

        /// <summary>
        /// This reads byte 6 without any null or length check, so an array shorter than 7 bytes
        /// throws.
        /// </summary>
        public static int ParseProtocolVersion(byte[] message)
        {
            return message[6];
        }
    }
}
