using System;
using System.Globalization;
using AppKit;
using Common.Client;
using Common.Client.Interfaces;
using Common.Client.Mac.Helpers;
using Common.Client.Messages;
using Common.Client.Models;
using CoreGraphics;

namespace Example
{
    /// <summary>
    /// The application's part of a relay session: prints what it receives and, as a sharer, sends
    /// the pointer's moves on the shared screen.
    /// </summary>
    public class Program : IProcessMessage, IDisplayChatMessage, IDisplayStatusMessage, IScreenCapturer
    {
        public int CurrentScreenIndexShared => 0;
        public bool IsCapturing => true;

        public void ProcessMessage(GenericMessage message)
        {
            switch (message)
            {
                case GetRoomUsernamesMessage roomUsers:
                    Console.WriteLine($"{message.Type}: {string.Join(", ", roomUsers.Usernames)}");
                    break;
                case SharerMouseMessage mouse:
                    Console.WriteLine($"{message.Type}: {mouse.Cursor} at {mouse.MousePercentageX:0.###}, {mouse.MousePercentageY:0.###}");
                    break;
                default:
                    Console.WriteLine(message.Type);
                    break;
            }
        }

        public void DisplayChatMessage(string username, string message, bool isOwnMessage)
        {
            Console.WriteLine($"[{username}] {message}");
        }

        public void DisplayStatusMessage(string message, string details)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Example remotesupport://host[:port]/role/room [display name]. As a sharer, each input
        /// line "x y" moves the pointer there; an empty line or the end of input leaves.
        /// Example --check-update: checks for a newer version.
        /// </summary>
        public static int Main(string[] args)
        {
            // Shows the libraries' log, among it why a link does not parse
            log4net.Config.BasicConfigurator.Configure();
            if (args.Length == 1 && args[0] == "--check-update")
            {
                bool isUpdateNeeded = Product.IsUpdateNeeded(out string latestVersion);
                Console.WriteLine($"Current version {Product.CurrentVersion}, latest {latestVersion}, update needed: {isUpdateNeeded}, from {Product.DownloadUrl}");
                return 0;
            }
            if (!ConnectionInfo.TryParse(args, out ConnectionInfo info))
            {
                Console.Error.WriteLine("Usage: Example remotesupport://host[:port]/role/room [display name]");
                return 1;
            }
            // No password: this is not a connection to an unattended computer
            info.Password = string.Empty;

            var program = new Program();
            var networkManager = new NetworkManager(info, program, null, program, program, new FingerprintHelperMac());
            networkManager.Connect();
            if (ConnectionInfo.IsSharerRole(info.Role))
            {
                new CaptureMouseHelper(program, networkManager.SendMessage);
            }

            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                string[] position = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (position.Length == 2 && double.TryParse(position[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                    && double.TryParse(position[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                {
                    NSEvent.MoveMouse(new CGPoint(x, y));
                }
            }
            networkManager.Disconnect();
            return 0;
        }
    }
}
