using System;
using System.Diagnostics;
using Common.Client;
using Common.Client.Models;
using Xunit;

namespace Common.Client.Tests
{
    public class ConnectionInfoTests
    {
        [Fact]
        public void CommandLineArguments_ReadsSwitchesAndUnattendedSharerLink()
        {
            var args = new CommandLineArguments(new[] { "remotesupport://relay.example:8443/share-unattended/Room1", "/enable-unattended",
                "/unattended-password", "Secret", "/computer-name", "Desk 1", "/id", "123", "/password", "pw", "-wait", "42", "/LITE", "/support" });

            Assert.True(args.EnableUnattended);
            Assert.True(args.IsClientConfiguration);
            Assert.Equal("Secret", args.UnattendedPassword);
            Assert.Equal("Desk 1", args.ComputerName);
            Assert.Equal("123", args.IdToConnectTo);
            Assert.Equal("pw", args.PasswordToUseToConnectTo);
            Assert.Equal(42, args.WaitForPid);
            Assert.True(args.ForceLiteMode);
            Assert.True(Product.isMelvoVoSupport);
            Assert.Equal("relay.example", args.Info.RelayHostname);
            Assert.Equal(ConnectionInfo.ConnectionRole.UnattendedSharer, args.Info.Role);
            Assert.Equal("Room1", args.Info.RoomId);
        }

        [Fact]
        public void CommandLineArguments_LinkOfAnotherRoleThrows()
        {
            Assert.Throws<ApplicationException>(() => new CommandLineArguments(new[] { "remotesupport://relay/view/room1", "Bob" }));
        }

        [Fact]
        public void CommandLineArguments_ValueSwitchWithoutValueIsIgnored()
        {
            var args = new CommandLineArguments(new[] { "-wait", "abc", "/unattended-password" });

            Assert.Equal(0, args.WaitForPid);
            Assert.Equal(string.Empty, args.UnattendedPassword);
            Assert.False(args.IsClientConfiguration);
        }

        [Fact]
        public void TryParse_ReadsLink()
        {
            Assert.True(ConnectionInfo.TryParse(new[] { "remotesupport://relay.example:8443/view/room1/42/x", "Bob" }, out var info));

            Assert.Equal("relay.example", info.RelayHostname);
            Assert.Equal(8443, info.Port);
            Assert.Equal(ConnectionInfo.ConnectionRole.Viewer, info.Role);
            Assert.Equal("room1", info.RoomId);
            Assert.Equal(42, info.UserId);
            Assert.Equal("Bob", info.DisplayName);
            Assert.False(ConnectionInfo.IsSharerRole(info.Role));
        }

        [Fact]
        public void TryParse_HostWithoutNumericPortKeepsDefaultPort()
        {
            Assert.True(ConnectionInfo.TryParse(new[] { "remotesupport://relay:x/share/room1" }, out var info));

            Assert.Equal("relay:x", info.RelayHostname);
            Assert.Equal(443, info.Port);
            Assert.Equal(Environment.UserName, info.DisplayName);
            Assert.True(ConnectionInfo.IsSharerRole(info.Role));
        }

        [Fact]
        public void TryParse_UnattendedSharerIsNamedAfterMachineAndSession()
        {
            Assert.True(ConnectionInfo.TryParse(new[] { "remotesupport://relay/share-unattended/room1", "Bob" }, out var info));

            Assert.Equal(Environment.MachineName + "#" + Process.GetCurrentProcess().SessionId, info.DisplayName);
            Assert.True(ConnectionInfo.IsSharerRole(info.Role));
        }

        [Theory]
        [InlineData("remotesupport://relay/view")]
        [InlineData("remotesupport://relay/view/")]
        [InlineData("remotesupport:///view/room1")]
        [InlineData("remotesupport://relay//room1")]
        [InlineData("/update")]
        [InlineData("short")]
        public void TryParse_RefusesMalformedLink(string link)
        {
            Assert.False(ConnectionInfo.TryParse(new[] { link }, out _));
        }

        [Fact]
        public void TryParse_RefusesEmptyDisplayName()
        {
            Assert.False(ConnectionInfo.TryParse(new[] { "remotesupport://relay/view/room1", "" }, out _));
        }

        [Theory]
        [InlineData("share", ConnectionInfo.ConnectionRole.Sharer)]
        [InlineData("view", ConnectionInfo.ConnectionRole.Viewer)]
        [InlineData("share-unattended", ConnectionInfo.ConnectionRole.UnattendedSharer)]
        [InlineData("send-command", ConnectionInfo.ConnectionRole.CommandSender)]
        [InlineData("View", ConnectionInfo.ConnectionRole.Undefined)]
        public void GetRole_MatchesExactText(string text, ConnectionInfo.ConnectionRole role)
        {
            Assert.Equal(role, ConnectionInfo.GetRole(text));
        }
    }
}
