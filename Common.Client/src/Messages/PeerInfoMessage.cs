using System;
using System.Net;
using System.Text;

namespace Common.Client.Messages
{
    public class PeerInfoMessage : GenericMessage
    {
        public int PublicPort = 0;
        public int PrivatePort = 0;
        public IPAddress PublicIpAddress = IPAddress.None;
        public IPAddress PrivateIpAddress = IPAddress.None;
        public Guid ClientId = Guid.Empty;
        public string EncryptionKey = String.Empty;

        public PeerInfoMessage(IPAddress publicIpAddress, int publicPort, IPAddress privateIpAddress, int privatePort, string encryptionKey, Guid? clientId = null)
        {
            if (PublicIpAddress != null)
            {
                PublicIpAddress = publicIpAddress;
            }

            PublicPort = publicPort;
            PrivateIpAddress = privateIpAddress;
            PrivatePort = privatePort;
            EncryptionKey = encryptionKey;

            if (clientId != null)
            {
                ClientId = clientId.Value;
            }
        }

        public override MessageType Type => MessageType.PeerInfo;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // The length of the client's public IP address (2 byte - low)
            // The length of the client's private IP address (2 byte - low)
            // Client public port (4 bytes)
            // Client private port (4 bytes)
            // ClientId (16 bytes)
            // encryption key (64 bytes)
            // Client public IP address
            // Client private IP address        

            var publicIpAddressBytes = PublicIpAddress?.GetAddressBytes() ?? new byte[1];
            var publicPortData = BitConverter.GetBytes(PublicPort);
            var privateIpAddressBytes = PrivateIpAddress.GetAddressBytes();
            var privatePortData = BitConverter.GetBytes(PrivatePort);

            var totalLength = 98 + publicIpAddressBytes.Length + privateIpAddressBytes.Length;
            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.PeerInfo;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);

            buffer[6] = (byte)(publicIpAddressBytes.Length / 256);
            buffer[7] = (byte)(publicIpAddressBytes.Length % 256);

            buffer[8] = (byte)(privateIpAddressBytes.Length / 256);
            buffer[9] = (byte)(privateIpAddressBytes.Length % 256);

            Buffer.BlockCopy(publicPortData, 0, buffer, 10, 4);
            Buffer.BlockCopy(privatePortData, 0, buffer, 14, 4);
            Buffer.BlockCopy(ClientId.ToByteArray(), 0, buffer, 18, 16);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(EncryptionKey), 0, buffer, 34, 64);

            Buffer.BlockCopy(publicIpAddressBytes, 0, buffer, 98, publicIpAddressBytes.Length);
            Buffer.BlockCopy(privateIpAddressBytes, 0, buffer, 98 + publicIpAddressBytes.Length, privateIpAddressBytes.Length);

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            byte[] clientIdBuffer = new byte[16];
            int publicPort = BitConverter.ToInt32(message, 10);
            int privatePort = BitConverter.ToInt32(message, 14);

            int publicIpAddressLength = message[6] * 256 + message[7];
            int privateIpAddressLength = message[8] * 256 + message[9];
            byte[] publicIpAddressBytes = new byte[publicIpAddressLength];
            byte[] privateIpAddressBytes = new byte[privateIpAddressLength];

            Buffer.BlockCopy(message, 18, clientIdBuffer, 0, 16);

            string encryptionKey = Encoding.ASCII.GetString(message, 34, 64);

            Buffer.BlockCopy(message, 98, publicIpAddressBytes, 0, publicIpAddressLength);
            Buffer.BlockCopy(message, 98 + publicIpAddressLength, privateIpAddressBytes, 0, privateIpAddressLength);

            var clientId = new Guid(clientIdBuffer);
            var publicIpAddress = IPAddress.None;
            if (publicIpAddressBytes.Length > 1)
            {
                publicIpAddress = new IPAddress(publicIpAddressBytes);
            }

            var privateIpAddress = new IPAddress(privateIpAddressBytes);

            var peerInfoMessage = new PeerInfoMessage(publicIpAddress, publicPort, privateIpAddress, privatePort, encryptionKey, clientId);

            return peerInfoMessage;
        }

        public override string ToString()
        {
            return $"[clientid: {ClientId}, public endpoint: {PublicIpAddress}:{PublicPort}, private endpoint: {PrivateIpAddress}:{PrivatePort}]";
        }
    }
}
