/*
 * Manages one TLS connection to a relay server for a sharer or viewer session. Connect opens a TCP
 * client, wraps it in an SslStream limited to TLS 1.2, sends a connection message that depends on
 * the role, then starts a background thread running Listen. SendMessage writes messages under a
 * lock and adds each message's length to the upload counter. A one-second timer checks
 * tryReconnect and, when it is set, disconnects and connects again, setting the flag again if that
 * attempt throws. isListening gates sending: Connect sets it, and Disconnect clears it before
 * closing the stream and client.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using Common.Client.Helpers;
using Common.Client.Interfaces;
using Common.Client.Messages;
using Common.Client.Models;
using Common.Client.Settings;
using log4net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Common.Client
{
    public partial class NetworkManager : IUploadDownloadInfo
    {
        private static readonly ILog log = LogManager.GetLogger("NetworkManager");

        private readonly IProcessMessage messageProcessor;
        public readonly IFingerprintHelper fingerprintHelper;
        public readonly FileUploadHelper fileUploadHelper;
        public readonly IDisplayChatMessage chatMessageDisplayer;
        private readonly IDisplayStatusMessage statusMessageDisplayer;
        private Thread relayListener;
        /// <summary>
        /// Starts one second after construction and fires every second; each tick does nothing
        /// unless tryReconnect is set.
        /// </summary>
        private Timer reconnectingTimer;

        private readonly ConcurrentDictionary<int, UploadedFile> files;
        /// <summary>
        /// Serialises writes so messages sent from different threads are not interleaved on the
        /// stream.
        /// </summary>
        private readonly object lockSend = new object();
        /// <summary>
        /// Held for a whole reconnect attempt, so a tick that overlaps it skips rather than
        /// queueing behind it.
        /// </summary>
        private readonly object lockReconnect = new object();
        private readonly ConnectionInfo info;
        /// <summary>
        /// SendMessage drops every message while this is false.
        /// </summary>
        private bool isListening;
        /// <summary>
        /// When true, the next timer tick reconnects; it is cleared before the attempt and set
        /// again if the attempt throws, so retries run about once a second.
        /// </summary>
        private bool tryReconnect;

        internal TcpClient Client { get; private set; }

        internal SslStream Stream { get; private set; }
        /// <summary>
        /// Grows by the length parsed from each raw message SendMessage writes; the connection
        /// message written in Connect is not counted.
        /// </summary>
        public long NbBytesUploaded { get; private set; }
        public long NbBytesDownloaded { get; private set; }
        public bool SwitchToDirectConnection;

        public NetworkManager(ConnectionInfo info, IProcessMessage messageProcessor, FileUploadHelper fileUploadHelper, IDisplayChatMessage chatMessageDisplayer, IDisplayStatusMessage statusMessageDisplayer, IFingerprintHelper fingerprintHelper)
        {
            this.info = info;
            this.messageProcessor = messageProcessor;
            this.fileUploadHelper = fileUploadHelper;
            this.chatMessageDisplayer = chatMessageDisplayer;
            this.statusMessageDisplayer = statusMessageDisplayer;
            this.fingerprintHelper = fingerprintHelper;

            this.files = new ConcurrentDictionary<int, UploadedFile>();

            reconnectingTimer = new Timer(CallbackReconnect, null, 1000, 1000);
        }

        private void CallbackReconnect(object state)
        {
            // Returns at once if the previous tick still holds the lock, since Connect can block
            // on TCP and TLS setup.
            if (Monitor.TryEnter(lockReconnect))
            {
                try
                {
                    if (tryReconnect)
                    {
                        log.Debug("Try reconnecting");
                        tryReconnect = false;
                        // Disconnect runs first so the old stream, client and listener are
                        // released before Connect replaces them.
                        Disconnect();
                        Connect();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("An error occurred while trying to reconnect", ex);
                    tryReconnect = true;
                }
                finally
                {
                    Monitor.Exit(lockReconnect);
                }
            }
        }

        /// <summary>
        /// Throws if the TCP connection cannot be opened. The wake-on-LAN flags only hide the
        /// user-facing messages and the viewer's room-list request on attempts after the first.
        /// </summary>
        public void Connect(bool isWakingOnLan = false, bool isWolFirstAttempt = false)
        {
            Client = new TcpClient(info.RelayHostname, info.Port);
            Client.NoDelay = true;
            Stream = new SslStream(Client.GetStream(), false, CertificateUtils.App_CertificateValidation);

            // Authenticate the server but don't require the client to authenticate.
            try
            {
                // Checks the server against RelayHostname with TLS 1.2 only, no client certificate
                // and no revocation check; the callback passed to SslStream decides on the
                // certificate. An IOException here is logged and not rethrown, and the method
                // continues.
                Stream.AuthenticateAsClient(info.RelayHostname, null, SslProtocols.Tls12, false);
            }
            catch (IOException e)
            {
                log.Error("An error occured while authenticating client", e);
                if (e.InnerException is SocketException se)
                {
                    log.Error("This is the inner exception", se);
                }
            }

            int sessionId = Process.GetCurrentProcess().SessionId;
            // Sharers identify with display name, unattended flag, OS user name, fingerprint and
            // process session id; viewers with user id, machine id, computer name, password and
            // role as a byte.
            if (ConnectionInfo.IsSharerRole(info.Role))
            {
                Stream.Write(new SharerConnectionMessage(info.RoomId, info.DisplayName, ConnectionInfo.ConnectionRole.UnattendedSharer.Equals(info.Role), Environment.UserName, fingerprintHelper.Get(false), sessionId).GetRawMessage());
            }
            else
            {
                Stream.Write(new ViewerConnectionMessage(info.RoomId, info.DisplayName, info.UserId, GlobalSettings.MachineId, info.ComputerName, info.Password, (byte)info.Role).GetRawMessage());
            }
            Stream.Flush();

            // Checked only after the handshake and the first write have run.
            if (!Client.Connected)
            {
                log.Error("An error occurred while connecting to relay server: " + info.RelayHostname);
                throw new Exception("Failed to connect to remote host: " + info.RelayHostname + ":443");
            }

            if (!isWakingOnLan || isWolFirstAttempt) // Dot not display connect message when trying to connect to a Sleeping computer
                chatMessageDisplayer.DisplayChatMessage(Lang.Translate("V1", "System"), Lang.Translate("V1", "ConnectedToRelayServer"), false);

            // Set before the room user list request below, which SendMessage drops otherwise
            isListening = true;
            // Only viewers request the room user list.
            if (ConnectionInfo.ConnectionRole.Viewer.Equals(info.Role) && (!isWakingOnLan || isWolFirstAttempt))
            {
                statusMessageDisplayer.DisplayStatusMessage(Lang.Translate("V1", "PleaseWaitUntilAScreenIsShared"), null);
                // Ask to see room users, to be informed if other users are already in room or join/leave the room later
                GetRoomUsernamesMessage roomUsernamesRequest = new GetRoomUsernamesMessage(GetRoomUsernamesReason.UpdateRoomUserList, null);
                SendMessage(roomUsernamesRequest);
            }

            // listening thread
            relayListener = new Thread(() => { Listen(); })
            {
                IsBackground = true,
                Priority = ThreadPriority.Normal,
                Name = "Listen to relay server"
            };
            relayListener.Start();
        }

        /// <summary>
        /// Can run when nothing is open, because each resource is null-checked and set to null
        /// after closing. The listener gets at most one second to finish; Disconnect returns after
        /// that whether or not it has ended.
        /// </summary>
        public void Disconnect()
        {
            isListening = false;

            if (Stream != null)
            {
                Stream.Close();
                Stream = null;
            }
            if (Client != null)
            {
                Client.Close();
                Client = null;
            }
            if (relayListener != null)
            {
                relayListener.Join(1000);
            }
        }

        public void SendMessage(GenericMessage message)
        {
            // Messages are dropped silently before Connect sets isListening and after Disconnect
            // clears it; null messages are ignored.
            if (!isListening || message == null)
            {
                return;
            }
            lock (lockSend)
            {
                // Null when Disconnect has run since the isListening check
                if (Stream?.CanWrite == true)
                {
                    try
                    {
                        byte[] rawMessage = message.GetRawMessage();
                        Stream.Write(rawMessage);
                        Stream.Flush();

                        // Adds the length that ParseMessageLength reads from the raw bytes, not
                        // the array length.
                        NbBytesUploaded += GenericMessage.ParseMessageLength(rawMessage);
                    }
                    catch (SocketException se)
                    {
                        log.Error($"Socket exception occurred while sending message type {message.Type}");
                        log.Error(se);
                    }
                    catch (Exception ex)
                    {
                        log.Error($"An error occurred while sending message type {message.Type}", ex);
                    }
                }
            }
        }
    }
}
