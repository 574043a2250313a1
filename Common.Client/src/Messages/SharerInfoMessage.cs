using System;
using System.Text;

namespace Common.Client.Messages
{
    public class SharerInfoMessage : GenericMessage
    {
        public SharerInfoMessageType SharerInfoMessageType { get; private set; }
        public Guid ViewerClientId { get; private set; }
        public string SharerInfo { get; private set; }
        public bool IsSystemHelperConnected { get; private set; }
        public OperatingSystemName OperatingSystem { get; private set; }

        public SharerInfoMessage(SharerInfoMessageType sharerInfoMessageType, Guid viewerClientId, string sharerInfo, bool isSystemHelperConnected = false, OperatingSystemName operatingSystem = OperatingSystemName.Windows)
        {
            this.SharerInfoMessageType = sharerInfoMessageType;
            this.SharerInfo = sharerInfo;
            this.ViewerClientId = viewerClientId;
            this.IsSystemHelperConnected = isSystemHelperConnected;
            this.OperatingSystem = operatingSystem;
        }

        public override MessageType Type => MessageType.SharerInfo;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 bytes - low)
            // Message type number (1 bytes - high)
            // Message length (4 bytes - low)
            // type (1 byte)
            // IsSystemHelperConnected (1 byte)
            // sharer info string length (2 bytes)
            // Viewer Ids (aka peer id) (16 bytes)
            // sharer info
            // Operating System (1 byte)

            var sharerInfoBuffer = Encoding.UTF8.GetBytes(SharerInfo);

            int totalLength = 1 + 1 + 4 + 1 + 1 + 2 + 16 + sharerInfoBuffer.Length + 1;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.SharerInfo;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);

            buffer[6] = (byte)this.SharerInfoMessageType;
            buffer[7] = this.IsSystemHelperConnected ? (byte)1 : (byte)0;
            buffer[8] = (byte)(sharerInfoBuffer.Length / 256);
            buffer[9] = (byte)(sharerInfoBuffer.Length % 256);

            Buffer.BlockCopy(ViewerClientId.ToByteArray(), 0, buffer, 10, 16);

            Buffer.BlockCopy(sharerInfoBuffer, 0, buffer, 26, sharerInfoBuffer.Length);
            buffer[26 + sharerInfoBuffer.Length] = (byte)OperatingSystem;

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            byte type = message[6];

            byte[] viewerClientIdBuffer = new byte[16];
            Buffer.BlockCopy(message, 10, viewerClientIdBuffer, 0, 16);
            var viewerClientId = new Guid(viewerClientIdBuffer);
            var isSystemHelperConnected = message[7] == 1;

            int sharerInfoMessageLength = message[8] * 256 + message[9];
            string sharerInfo = Encoding.UTF8.GetString(message, 26, sharerInfoMessageLength);
            var operatingSystem = (OperatingSystemName)message[26 + sharerInfoMessageLength];

            var sharerInfoMessage = new SharerInfoMessage((SharerInfoMessageType)type, viewerClientId, sharerInfo, isSystemHelperConnected, operatingSystem);

            return sharerInfoMessage;
        }
    }
}
