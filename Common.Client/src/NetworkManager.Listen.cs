using System;
using System.Collections.Generic;
using Common.Client.Messages;

namespace Common.Client
{
    public partial class NetworkManager
    {
        /// <summary>
        /// Runs on the listening thread: reads each whole message from the relay, restores
        /// fragmented ones and hands every message to the application. When the link drops the
        /// reconnecting timer takes over; after Disconnect the thread ends quietly.
        /// </summary>
        private void Listen()
        {
            var stream = Stream;
            var partialMessages = new Dictionary<string, PartialMessage>();
            try
            {
                while (isListening)
                {
                    byte[] header = new byte[GenericMessage.HeaderLength];
                    stream.ReadExactly(header);
                    int length = GenericMessage.ParseMessageLength(header);
                    if (length < GenericMessage.HeaderLength)
                    {
                        throw new InvalidOperationException("Invalid message length received: " + length);
                    }

                    byte[] rawMessage = new byte[length];
                    Buffer.BlockCopy(header, 0, rawMessage, 0, header.Length);
                    stream.ReadExactly(rawMessage, header.Length, length - header.Length);
                    NbBytesDownloaded += length;

                    try
                    {
                        GenericMessage message = GenericMessage.Parse(rawMessage);
                        if (message is FragmentMessage fragmentMessage)
                        {
                            message = RestoreFragment(partialMessages, fragmentMessage);
                            if (message == null)
                            {
                                continue;
                            }
                        }
                        messageProcessor.ProcessMessage(message);
                    }
                    catch (Exception ex)
                    {
                        log.Error($"An error occurred while processing message type {rawMessage[1]}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                if (isListening)
                {
                    log.Error("The connection to the relay server was lost", ex);
                    tryReconnect = true;
                }
            }
        }

        /// <summary>
        /// Returns the whole message once its last fragment has arrived and its hash matches,
        /// else null.
        /// </summary>
        private static GenericMessage RestoreFragment(Dictionary<string, PartialMessage> partialMessages, FragmentMessage fragmentMessage)
        {
            if (partialMessages.TryGetValue(fragmentMessage.Sha256, out PartialMessage partialMessage))
            {
                partialMessage.Restore(fragmentMessage);
            }
            else
            {
                partialMessage = new PartialMessage(fragmentMessage);
                partialMessages[fragmentMessage.Sha256] = partialMessage;
            }

            if (!partialMessage.IsRestored)
            {
                return null;
            }

            partialMessages.Remove(fragmentMessage.Sha256);
            if (!partialMessage.Verify())
            {
                log.Error("A restored message doesn't match its hash and is dropped");
                return null;
            }
            return GenericMessage.Parse(partialMessage.Data);
        }
    }
}
