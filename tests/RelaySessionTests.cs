using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Common.Client;
using Common.Client.Helpers;
using Common.Client.Interfaces;
using Common.Client.Mac.Helpers;
using Common.Client.Messages;
using Common.Client.Models;
using Relay;
using Xunit;

namespace Common.Client.Tests
{
    /// <summary>
    /// One relay replacement for the whole class: its certificate is written once to the
    /// SSL_CERT_FILE that tests.runsettings names.
    /// </summary>
    public class RelayFixture
    {
        public RelayServer Relay { get; } = new RelayServer(0, Environment.GetEnvironmentVariable("SSL_CERT_FILE"));

        public RelayFixture()
        {
            Relay.Start();
        }
    }

    public class RelaySessionTests : IClassFixture<RelayFixture>
    {
        private class Client : IProcessMessage, IDisplayChatMessage, IDisplayStatusMessage
        {
            public readonly BlockingCollection<object> Received = new BlockingCollection<object>();
            public NetworkManager NetworkManager;

            public void ProcessMessage(GenericMessage message) => Received.Add(message);
            public void DisplayChatMessage(string username, string message, bool isOwnMessage) => Received.Add(username + ": " + message);
            public void DisplayStatusMessage(string message, string details) => Received.Add(message);

            /// <summary>
            /// The next item of that type received, skipping others; null when none comes in time.
            /// </summary>
            public T Next<T>(double seconds = 10) where T : class
            {
                while (Received.TryTake(out object item, TimeSpan.FromSeconds(seconds)))
                {
                    if (item is T found)
                    {
                        return found;
                    }
                }
                return null;
            }
        }

        private readonly RelayServer relay;
        private readonly int port;

        public RelaySessionTests(RelayFixture fixture)
        {
            relay = fixture.Relay;
            port = relay.Port;
        }

        private Client Join(string role, string room, string name)
        {
            Assert.True(ConnectionInfo.TryParse(new[] { $"remotesupport://localhost:{port}/{role}/{room}", name }, out ConnectionInfo info));
            info.Password = string.Empty;
            var client = new Client();
            client.NetworkManager = new NetworkManager(info, client, null, client, client, new FingerprintHelperMac());
            client.NetworkManager.Connect();
            return client;
        }

        private static FragmentMessage[] Fragment(byte[] raw, string sha256)
        {
            int count = (raw.Length + 1961) / 1962;
            return Enumerable.Range(0, count).Select(i =>
                new FragmentMessage(count, i, raw.Length, sha256, raw.Skip(i * 1962).Take(1962).ToArray(), Math.Min(1962, raw.Length - i * 1962))).ToArray();
        }

        [Fact]
        public void ViewerAndSharer_ExchangeMessagesThroughRelay()
        {
            var sharer = Join("share", "room1", "Alice");
            var viewer = Join("view", "room1", "Bob");
            try
            {
                Assert.Equal("System: Connected to the relay server", viewer.Next<string>());
                Assert.Equal("Please wait until a screen is shared", viewer.Next<string>());
                Assert.Equal(new[] { "Alice", "Bob" }, viewer.Next<GetRoomUsernamesMessage>().Usernames);

                sharer.NetworkManager.SendMessage(new SharerMouseMessage(CursorType.IBeam, 0.25f, 0.75f));
                var mouse = viewer.Next<SharerMouseMessage>();
                Assert.NotNull(mouse);
                Assert.Equal((CursorType.IBeam, 0.25f, 0.75f), (mouse.Cursor, mouse.MousePercentageX, mouse.MousePercentageY));
                Assert.Equal(15, sharer.NetworkManager.NbBytesUploaded);

                byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
                byte[] raw = new ScreenFrameMessage(data.Length, 7, true, 7, DateTime.Now, data).GetRawMessage();
                foreach (var fragment in Fragment(raw, SecretHelper.ComputeSha256Hash(raw)))
                {
                    sharer.NetworkManager.SendMessage(fragment);
                }
                var frame = viewer.Next<ScreenFrameMessage>();
                Assert.NotNull(frame);
                Assert.Equal(data, frame.Data);

                // A restored message whose hash doesn't match is dropped
                raw[100] ^= 1;
                foreach (var fragment in Fragment(raw, SecretHelper.ComputeSha256Hash(data)))
                {
                    sharer.NetworkManager.SendMessage(fragment);
                }
                sharer.NetworkManager.SendMessage(new SharerHasLeftMessage(false));
                Assert.IsType<SharerHasLeftMessage>(viewer.Next<GenericMessage>());
                Assert.True(viewer.NetworkManager.NbBytesDownloaded > raw.Length * 2);
            }
            finally
            {
                sharer.NetworkManager.Disconnect();
                viewer.NetworkManager.Disconnect();
            }
        }

        [Fact]
        public void Connect_WithoutRelayThrows()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.True(ConnectionInfo.TryParse(new[] { $"remotesupport://localhost:{freePort}/view/room1", "Bob" }, out ConnectionInfo info));

            Assert.Throws<SocketException>(() => new NetworkManager(info, null, null, null, null, null).Connect());
        }

        [Fact]
        public void DroppedLink_ReconnectsToSameRoom()
        {
            var sharer = Join("share", "room2", "Alice");
            var viewer = Join("view", "room2", "Bob");
            try
            {
                Assert.NotNull(viewer.Next<GetRoomUsernamesMessage>());

                relay.DropConnections();

                // Back in the room, the viewer asks for its users again
                Assert.Contains("Bob", viewer.Next<GetRoomUsernamesMessage>().Usernames);
                SharerMouseMessage mouse = null;
                for (int i = 0; i < 50 && mouse == null; i++)
                {
                    sharer.NetworkManager.SendMessage(new SharerMouseMessage(CursorType.Arrow, 0.5f, 0.5f));
                    mouse = viewer.Next<SharerMouseMessage>(0.2);
                }
                Assert.NotNull(mouse);
            }
            finally
            {
                sharer.NetworkManager.Disconnect();
                viewer.NetworkManager.Disconnect();
            }
        }
    }
}
