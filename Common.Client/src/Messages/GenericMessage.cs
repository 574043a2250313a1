using System;

namespace Common.Client.Messages
{
    public abstract class GenericMessage
    {
        /// <summary>
        /// Every message starts with a 6-byte header: byte 1 the type, bytes 2-5 the total length.
        /// </summary>
        public const int HeaderLength = 6;

        public abstract MessageType Type { get; }

        public abstract byte[] GetRawMessage();

        public static int ParseMessageLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 2);
        }

        /// <summary>
        /// Turns one whole raw message into its message class by the type byte. A message shorter
        /// than its header, one whose length field differs from its size, or an unknown type
        /// throws ArgumentException.
        /// </summary>
        public static GenericMessage Parse(byte[] message)
        {
            if (message == null || message.Length < HeaderLength || ParseMessageLength(message) != message.Length)
            {
                throw new ArgumentException("The message length doesn't match the message size.", nameof(message));
            }

            switch ((MessageType)message[1])
            {
                case MessageType.SharerConnection:
                    return SharerConnectionMessage.GetMessage(message);
                case MessageType.ScreenFrame:
                    return ScreenFrameMessage.GetMessage(message);
                case MessageType.SharerInfo:
                    return SharerInfoMessage.GetMessage(message);
                case MessageType.SharerHasLeft:
                    return SharerHasLeftMessage.GetMessage(message);
                case MessageType.SendCommand:
                    return SendCommandMessage.GetMessage(message);
                case MessageType.ViewerConnection:
                    return ViewerConnectionMessage.GetMessage(message);
                case MessageType.RerunAsAdmin:
                    return RerunAsAdminMessage.GetMessage(message);
                case MessageType.PeerInfo:
                    return PeerInfoMessage.GetMessage(message);
                case MessageType.PeerUpdateStatus:
                    return PeerUpdateStatusMessage.GetMessage(message);
                case MessageType.SwitchToDirectConnection:
                    return SwitchToDirectConnectionMessage.GetMessage(message);
                case MessageType.GetRoomUsernames:
                    return GetRoomUsernamesMessage.GetMessage(message);
                case MessageType.Fragment:
                    return FragmentMessage.GetMessage(message);
                case MessageType.SharerMouse:
                    return SharerMouseMessage.GetMessage(message);
                case MessageType.RelayIsUpdating:
                    return RelayIsUpdatingMessage.GetMessage(message);
                case MessageType.P2PWillDisconnect:
                    return WillDisconnectMessage.GetMessage(message);
                default:
                    throw new ArgumentException("Unknown message type: " + message[1], nameof(message));
            }
        }
    }
}
