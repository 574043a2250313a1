using System;
using System.Text;

namespace Common.Client.Messages
{
    public class SendCommandMessage : GenericMessage
    {
        public CommandName Command { get; private set; }
        public WindowsKeys? Key { get; private set; }
        public string Input { get; private set; }

        public SendCommandMessage(CommandName command)
        {
            Command = command;
        }

        public SendCommandMessage(CommandName command, WindowsKeys key, string input)
        {
            Command = command;
            Key = key;
            Input = input;
        }

        public override MessageType Type => MessageType.SendCommand;

        public override byte[] GetRawMessage()
        {
            // Message type number (1 byte - low)
            // Message type number (1 byte - high)
            // Message length (4 bytes - low)
            // Command (1 byte)
            // Key (4 byte int)
            // Input (1 byte UTF8 string)

            int totalLength = 1 + 1 + 4 + 1;
            if (Key != null)
            {
                totalLength += 1 + 4;
            }

            var buffer = new byte[totalLength];

            buffer[1] = (byte)MessageType.SendCommand;

            // Total bytes
            Buffer.BlockCopy(BitConverter.GetBytes(totalLength), 0, buffer, 2, 4);
            buffer[6] = (byte)Command;

            if (Key != null)
            {
                Buffer.BlockCopy(BitConverter.GetBytes((int)Key), 0, buffer, 7, 4);
                Buffer.BlockCopy(Encoding.UTF8.GetBytes(Input), 0, buffer, 11, 1);
            }

            return buffer;
        }

        public static GenericMessage GetMessage(byte[] message)
        {
            var command = (CommandName)message[6];

            if (message.Length > 7)
            {
                var key = (WindowsKeys)BitConverter.ToInt32(message, 7);
                var input = Encoding.UTF8.GetString(message, 11, 1);
                var sendCommandMessage = new SendCommandMessage(command, key, input);
                return sendCommandMessage;
            }
            else
            {
                var sendCommandMessage = new SendCommandMessage(command);
                return sendCommandMessage;
            }
        }
    }
}
