using System;
using System.Text;

namespace Common.Client.Messages
{
    public class RerunAsAdminMessage : GenericMessage
    {
        public bool IsRequest { get; set; }

        public enum Statuses : byte
        {
            Pending = 1,
            Success,
            InvalidCredentials,
            SharerIsNotConnected,
            UserIsNotAnAdmin,
        }

        public Statuses Status { get; set; } = Statuses.Pending;

        public string AdminUsername { get; set; }
        public string AdminPassword { get; set; }
        public Guid SenderId { get; set; } = Guid.Empty;

        public RerunAsAdminMessage()
        {

        }

        public RerunAsAdminMessage(string adminUsername, string adminPassword, Guid senderId, bool isRequest, Statuses status)
        {
            AdminUsername = adminUsername;
            AdminPassword = adminPassword;
            SenderId = senderId;
            IsRequest = isRequest;
            Status = status;
        }

        public override MessageType Type => MessageType.RerunAsAdmin;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // Is Request (1 byte)
            // Status (1 byte)
            // Username Length (2 bytes)
            // Password Length (2 bytes)
            // SenderId (16 bytes)
            // admin username
            // admin password

            var usernamebytes = Encoding.UTF8.GetBytes(AdminUsername);
            var passwordbytes = Encoding.UTF8.GetBytes(AdminPassword);

            int totalLength = 1 + 1 + 4 + 1 + 1 + 2 + 2 + 16 + usernamebytes.Length + passwordbytes.Length;
            var buffer = new byte[totalLength];
            buffer[1] = (byte)MessageType.RerunAsAdmin;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = IsRequest ? (byte)1 : (byte)0;
            buffer[7] = (byte)Status;
            buffer[8] = (byte)(usernamebytes.Length / 256);
            buffer[9] = (byte)(usernamebytes.Length % 256);
            buffer[10] = (byte)(passwordbytes.Length / 256);
            buffer[11] = (byte)(passwordbytes.Length % 256);

            Buffer.BlockCopy(SenderId.ToByteArray(), 0, buffer, 12, 16);

            Buffer.BlockCopy(usernamebytes, 0, buffer, 28, usernamebytes.Length);
            Buffer.BlockCopy(passwordbytes, 0, buffer, 28 + usernamebytes.Length, passwordbytes.Length);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            bool isRequest = message[6] == 1;
            Statuses status = (Statuses)message[7];

            var usernameLen = message[8] * 256 + message[9];
            var passwordLen = message[10] * 256 + message[11];

            var username = Encoding.UTF8.GetString(message, 28, usernameLen);
            var password = Encoding.UTF8.GetString(message, 28 + usernameLen, passwordLen);

            byte[] senderIdBuffer = new byte[16];
            Buffer.BlockCopy(message, 12, senderIdBuffer, 0, 16);

            Guid senderId = new Guid(senderIdBuffer);

            var rerunAsAdminMessage = new RerunAsAdminMessage(username, password, senderId, isRequest, status);

            return rerunAsAdminMessage;
        }

        public string GetStatusText()
        {
            string statusText = "";

            switch (Status)
            {
                case Statuses.InvalidCredentials:
                    statusText = Lang.Translate("V3", "InvalidAdminCredentials");
                    break;
                case Statuses.SharerIsNotConnected:
                    statusText = Lang.Translate("V3", "SharerIsNotConnected");
                    break;
                case Statuses.UserIsNotAnAdmin:
                    statusText = Lang.Translate("V3", "UserIsNotAnAdmin");
                    break;
                default:
                    break;
            }

            return statusText;
        }
    }
}
