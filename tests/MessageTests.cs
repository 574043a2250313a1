using System;
using System.Net;
using Common.Client.Messages;
using Xunit;

namespace Common.Client.Tests
{
    public class MessageTests
    {
        private static T RoundTrip<T>(GenericMessage message) where T : GenericMessage
        {
            byte[] raw = message.GetRawMessage();
            Assert.Equal(raw.Length, GenericMessage.ParseMessageLength(raw));
            var parsed = Assert.IsType<T>(GenericMessage.Parse(raw));
            Assert.Equal(message.Type, parsed.Type);
            return parsed;
        }

        [Fact]
        public void EveryMessage_SurvivesRawMessageRoundTrip()
        {
            var sharer = RoundTrip<SharerConnectionMessage>(new SharerConnectionMessage("room1", "Zoë", true, "zoe", "ABCD", 7));
            Assert.Equal(("room1", "Zoë", true, "zoe", "ABCD", 7), (sharer.RoomId, sharer.DisplayName, sharer.IsUnattended, sharer.MachineUsername, sharer.MachineFingerprint, sharer.SessionId));

            var viewer = RoundTrip<ViewerConnectionMessage>(new ViewerConnectionMessage("room1", "Bob", 42, "machine", "PC", "pw", 4));
            Assert.Equal(("room1", "Bob", 42, "machine", "PC", "pw", (byte)4), (viewer.RoomId, viewer.Username, viewer.UserId, viewer.MachineId, viewer.ComputerName, viewer.Password, viewer.Role));

            var sent = new DateTime(2026, 1, 2, 3, 4, 5);
            var frame = RoundTrip<ScreenFrameMessage>(new ScreenFrameMessage(3, 11, true, 10, sent, new byte[] { 1, 2, 3 }));
            Assert.Equal((3, 11L, true, 10L, sent), (frame.FrameLength, frame.FrameId, frame.IsKeyFrame, frame.KeyFrameId, frame.SentTime));
            Assert.Equal(new byte[] { 1, 2, 3 }, frame.Data);

            var viewerId = Guid.NewGuid();
            var info = RoundTrip<SharerInfoMessage>(new SharerInfoMessage((SharerInfoMessageType)2, viewerId, "info", true, OperatingSystemName.MacOs));
            Assert.Equal(((SharerInfoMessageType)2, viewerId, "info", true, OperatingSystemName.MacOs), (info.SharerInfoMessageType, info.ViewerClientId, info.SharerInfo, info.IsSystemHelperConnected, info.OperatingSystem));

            Assert.True(RoundTrip<SharerHasLeftMessage>(new SharerHasLeftMessage(true)).WillReconnect);
            Assert.True(RoundTrip<SwitchToDirectConnectionMessage>(new SwitchToDirectConnectionMessage(true)).DoSwitch);
            RoundTrip<RelayIsUpdatingMessage>(new RelayIsUpdatingMessage());
            RoundTrip<WillDisconnectMessage>(new WillDisconnectMessage());

            var command = RoundTrip<SendCommandMessage>(new SendCommandMessage((CommandName)5, (WindowsKeys)65, "a"));
            Assert.Equal(((CommandName)5, (WindowsKeys?)65, "a"), (command.Command, command.Key, command.Input));
            Assert.Null(RoundTrip<SendCommandMessage>(new SendCommandMessage((CommandName)6)).Key);

            var rerun = RoundTrip<RerunAsAdminMessage>(new RerunAsAdminMessage("admin", "secret", viewerId, true, RerunAsAdminMessage.Statuses.UserIsNotAnAdmin));
            Assert.Equal(("admin", "secret", viewerId, true, RerunAsAdminMessage.Statuses.UserIsNotAnAdmin), (rerun.AdminUsername, rerun.AdminPassword, rerun.SenderId, rerun.IsRequest, rerun.Status));

            var peer = RoundTrip<PeerInfoMessage>(new PeerInfoMessage(IPAddress.Parse("203.0.113.5"), 5000, IPAddress.Parse("192.0.2.7"), 6000, new string('k', 64), viewerId));
            Assert.Equal("[clientid: " + viewerId + ", public endpoint: 203.0.113.5:5000, private endpoint: 192.0.2.7:6000]", peer.ToString());
            Assert.Equal(new string('k', 64), peer.EncryptionKey);

            var status = RoundTrip<PeerUpdateStatusMessage>(new PeerUpdateStatusMessage(viewerId, true));
            Assert.Equal((viewerId, true), (status.ClientId, status.IsConnected));

            var names = RoundTrip<GetRoomUsernamesMessage>(new GetRoomUsernamesMessage(GetRoomUsernamesReason.UpdateRoomUserList, new[] { "Bob", "Zoë" }));
            Assert.Equal(new[] { "Bob", "Zoë" }, names.Usernames);
            Assert.Empty(RoundTrip<GetRoomUsernamesMessage>(new GetRoomUsernamesMessage(GetRoomUsernamesReason.UpdateRoomUserList, null)).Usernames);

            var fragment = RoundTrip<FragmentMessage>(new FragmentMessage(2, 1, 1970, new string('A', 64), new byte[] { 9, 8, 7, 6 }, 3));
            Assert.Equal((2, 1, 1970, new string('A', 64), 3), (fragment.TotalSequenceNumber, fragment.SequenceNumber, fragment.TotalLength, fragment.Sha256, fragment.DataLength));
            Assert.Equal(new byte[] { 9, 8, 7 }, fragment.Data);
        }

        [Fact]
        public void ProtocolVersionAndFrameLength_AreReadFromHeader()
        {
            Assert.Equal(2, SharerConnectionMessage.ParseProtocolVersion(new SharerConnectionMessage("r", "n", false, "u", "f").GetRawMessage()));
            Assert.Equal(2, ViewerConnectionMessage.ParseProtocolVersion(new ViewerConnectionMessage("r", "n", 0, "m", "c", "", 0).GetRawMessage()));
            Assert.Equal(5, ScreenFrameMessage.GetFrameLength(new ScreenFrameMessage(5, 1, false, 0, DateTime.Now, new byte[5]).GetRawMessage()));
        }

        [Fact]
        public void StatusTexts_AreTranslated()
        {
            Assert.Equal("Invalid administrator credentials", new RerunAsAdminMessage { Status = RerunAsAdminMessage.Statuses.InvalidCredentials }.GetStatusText());
            Assert.Equal("The sharer is not connected", new RerunAsAdminMessage { Status = RerunAsAdminMessage.Statuses.SharerIsNotConnected }.GetStatusText());
            Assert.Equal("This user is not an administrator", new RerunAsAdminMessage { Status = RerunAsAdminMessage.Statuses.UserIsNotAnAdmin }.GetStatusText());
            Assert.Equal("", new RerunAsAdminMessage { Status = RerunAsAdminMessage.Statuses.Success }.GetStatusText());
            Assert.Equal("The last sharer has left the room" + Environment.NewLine + "Please wait until a screen is shared", new SharerHasLeftMessage(false).GetText());
        }

        [Fact]
        public void ShortOrInconsistentMessages_AreRefused()
        {
            byte[] viewer = new ViewerConnectionMessage("room1", "Bob", 1, "m", "c", "p", 0).GetRawMessage();
            Assert.Throws<ArgumentException>(() => ViewerConnectionMessage.GetMessage(viewer.AsSpan(0, 21).ToArray()));
            viewer[8] = 200;
            Assert.Throws<ArgumentException>(() => ViewerConnectionMessage.GetMessage(viewer));
            Assert.Throws<ArgumentNullException>(() => ViewerConnectionMessage.GetMessage(null));

            byte[] frame = new ScreenFrameMessage(4, 1, false, 0, DateTime.Now, new byte[4]).GetRawMessage();
            Assert.Throws<ArgumentException>(() => ScreenFrameMessage.GetMessage(frame.AsSpan(0, frame.Length - 1).ToArray()));

            Assert.Throws<ArgumentException>(() => GenericMessage.Parse(new byte[] { 0, 17, 7 }));
            Assert.Throws<ArgumentException>(() => GenericMessage.Parse(frame.AsSpan(0, frame.Length - 1).ToArray()));
            frame[1] = 250;
            Assert.Throws<ArgumentException>(() => GenericMessage.Parse(frame));
        }
    }
}
