using System;
using System.Text;

namespace Common.Client.Messages
{
    public class SharerConnectionMessage : GenericMessage
    {
        public string RoomId { get; private set; }
        public string DisplayName { get; private set; }
        public int SessionId { get; private set; }
        public string MachineUsername { get; private set; }
        public string MachineFingerprint { get; private set; }
        public bool IsUnattended { get; private set; }

        public SharerConnectionMessage(string roomId, string displayName, bool isUnattended, string machineUsername, string machineFingerprint, int sessionId = 0)
        {
            RoomId = roomId;
            DisplayName = displayName;
            IsUnattended = isUnattended;
            MachineUsername = machineUsername;
            MachineFingerprint = machineFingerprint;
            SessionId = sessionId;
        }

        public override MessageType Type => MessageType.SharerConnection;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // protocol version (1 byte)
            // isUnattended (1 bytes)
            // length of the display name (2 byte)
            // length of the meeting id (2 byte)
            // length of the machine username (2 byte)
            // length of the machine fingerprint (2 byte)
            // session id of the sharer (4 byte int)
            // Display name - UTF8 String
            // Meeting id - UTF8 String
            // machine username - UTF8 String
            // machine fingerprint - UTF8 String

            var displayNameBuffer = Encoding.UTF8.GetBytes(this.DisplayName);
            var roomIdBuffer = Encoding.UTF8.GetBytes(this.RoomId);
            var machineUsernameBuffer = Encoding.UTF8.GetBytes(this.MachineUsername);
            var machineFingerprintBuffer = Encoding.UTF8.GetBytes(this.MachineFingerprint);

            int totalLength = 1 + 1 + 4 + 1 + 1 + 2 + 2 + 2 + 2 + 4 + displayNameBuffer.Length + roomIdBuffer.Length + machineUsernameBuffer.Length + machineFingerprintBuffer.Length;
            var buffer = new byte[totalLength];
            buffer[1] = (byte)MessageType.SharerConnection;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = 2;
            buffer[7] = (byte)(this.IsUnattended ? 1 : 0);

            buffer[8] = (byte)(displayNameBuffer.Length / 256);
            buffer[9] = (byte)(displayNameBuffer.Length % 256);

            buffer[10] = (byte)(roomIdBuffer.Length / 256);
            buffer[11] = (byte)(roomIdBuffer.Length % 256);

            buffer[12] = (byte)(machineUsernameBuffer.Length / 256);
            buffer[13] = (byte)(machineUsernameBuffer.Length % 256);

            buffer[14] = (byte)(machineFingerprintBuffer.Length / 256);
            buffer[15] = (byte)(machineFingerprintBuffer.Length % 256);

            Buffer.BlockCopy(BitConverter.GetBytes(this.SessionId), 0, buffer, 16, 4);

            Buffer.BlockCopy(displayNameBuffer, 0, buffer, 20, displayNameBuffer.Length);
            Buffer.BlockCopy(roomIdBuffer, 0, buffer, 20 + displayNameBuffer.Length, roomIdBuffer.Length);
            Buffer.BlockCopy(machineUsernameBuffer, 0, buffer, 20 + displayNameBuffer.Length + roomIdBuffer.Length, machineUsernameBuffer.Length);
            Buffer.BlockCopy(machineFingerprintBuffer, 0, buffer, 20 + displayNameBuffer.Length + roomIdBuffer.Length + machineUsernameBuffer.Length, machineFingerprintBuffer.Length);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            var isUnattended = message[7] == 1;
            var displayNameLen = message[8] * 256 + message[9];
            var displayName = Encoding.UTF8.GetString(message, 20, displayNameLen);

            var roomIdlen = message[10] * 256 + message[11];
            var roomId = Encoding.UTF8.GetString(message, 20 + displayNameLen, roomIdlen);

            var machineUsernameLen = message[12] * 256 + message[13];
            var machineUsername = Encoding.UTF8.GetString(message, 20 + displayNameLen + roomIdlen, machineUsernameLen);

            var machineFingerprintLen = message[14] * 256 + message[15];
            var machineFingerprint = Encoding.UTF8.GetString(message, 20 + displayNameLen + roomIdlen + machineUsernameLen, machineFingerprintLen);

            var sessionId = BitConverter.ToInt32(message, 16);

            var sharerConnectionMessage = new SharerConnectionMessage(roomId, displayName, isUnattended, machineUsername, machineFingerprint, sessionId);

            return sharerConnectionMessage;
        }

        public static int ParseProtocolVersion(byte[] message)
        {
            return message[6];
        }
    }
}
