using System;
using System.Diagnostics;
using log4net;

namespace Common.Client.Models
{
	public class ConnectionInfo
	{
		public enum ConnectionRole : byte
		{
			Viewer,
			Sharer,
			Unattended,
			UnattendedSharer,
			CommandSender,
			/// <summary>
			/// Sits outside the 0-based run of the other members; GetRole returns it for any
			/// unrecognised word and never returns Unattended.
			/// </summary>
			Undefined = byte.MaxValue
		}

		private const string Protocol = "remotesupport";

		private static readonly ILog log = LogManager.GetLogger("ConnectionInfo");

		private static readonly string computerName = Environment.MachineName;

		private ConnectionRole role;

		private string relayHostname;

		private string roomId;

		private string displayName;

		private int port;

		private int userId;

		private string password;

		public ConnectionRole Role
		{
			get
			{
				return role;
			}
			set
			{
				role = value;
				log.Debug("Role: " + Enum.GetName(typeof(ConnectionRole), value));
			}
		}

		public string RelayHostname
		{
			get
			{
				return relayHostname;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("Relay hostname is null or empty");
				}
				relayHostname = value;
				log.Debug("Relay Hostname: " + value);
			}
		}

		public string RoomId
		{
			get
			{
				return roomId;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("room id is null or empty");
				}
				roomId = value;
				log.Debug("Room ID: " + value);
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("displayName is null or empty");
				}
				displayName = value;
				log.Debug("Display Name: " + value);
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				// Null is stored as an empty string; the field is still null until this setter
				// first runs.
				password = value ?? "";
			}
		}

		public string ComputerName => computerName;

		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
				log.Debug("Port: " + value);
			}
		}

		public int UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
				log.Debug("User ID: " + value);
			}
		}

		public ConnectionInfo()
		{
			role = ConnectionRole.Undefined;
			relayHostname = "localhost";
			roomId = "";
			// Defaults used when the URL gives no host or port; TryParse keeps 443 unless the host
			// part carries a numeric port.
			port = 443;
			displayName = Environment.UserName;
		}

		public static ConnectionRole GetRole(string roleArgument)
		{
			ConnectionRole result = ConnectionRole.Undefined;
			// Matching is exact and case-sensitive, so "View" yields Undefined.
			switch (roleArgument)
			{
				case "share":
					result = ConnectionRole.Sharer;
					break;
				case "view":
					result = ConnectionRole.Viewer;
					break;
				case "share-unattended":
					result = ConnectionRole.UnattendedSharer;
					break;
				case "send-command":
					result = ConnectionRole.CommandSender;
					break;
			}
			return result;
		}

		public static bool IsSharerRole(ConnectionRole role)
		{
			if (!ConnectionRole.Sharer.Equals(role))
			{
				return ConnectionRole.UnattendedSharer.Equals(role);
			}
			return true;
		}

		public static bool TryParse(string[] args, out ConnectionInfo info)
		{
			info = new ConnectionInfo();
			try
			{
				log.Debug("Arguments provided: " + string.Join(" ", args));
				if (args.Length == 0)
				{
					log.Debug("No program argument provided.");
					return false;
				}
				// Option-style first items such as /lite are left to the caller's option parser.
				if (args[0].StartsWith("/"))
				{
					log.Debug("Special argument detected - do not parse");
					return false;
				}
				if (args.Length > 1)
				{
					// Goes through the validating setter: an empty second item throws, is caught
					// below and makes the parse fail.
					info.DisplayName = args[1];
				}
				log.Debug("Received parameters: " + args[0]);
				// The prefix itself is not checked here, only skipped by length. For
				// "h:8443/view/r1" the parts are "h:8443", "view" and "r1"; a fourth segment is
				// read as a user id and a fifth is required but never read.
				string[] parts = args[0].Substring("remotesupport://".Length).Split('/');
				if (parts.Length != 3 && parts.Length != 5)
				{
					log.Debug("Provided parameters length is unexpected: " + parts.Length);
					return false;
				}
				if (string.IsNullOrEmpty(parts[0]))
				{
					log.Debug("Provided relay URL is null or empty");
					return false;
				}
				if (string.IsNullOrEmpty(parts[1]))
				{
					log.Debug("Provided connection type is null or empty");
					return false;
				}
				if (string.IsNullOrEmpty(parts[2]))
				{
					log.Debug("Provided room ID is null or empty");
					return false;
				}
				string[] hostAndPort = parts[0].Split(':');
				// A port that is missing or not an integer leaves the whole first part as the
				// hostname and the port at 443, as with "h:x".
				if (hostAndPort.Length == 2 && int.TryParse(hostAndPort[1], out int result))
				{
					info.relayHostname = hostAndPort[0];
					info.port = result;
				}
				else
				{
					info.relayHostname = parts[0];
				}
				if (parts.Length > 3 && !string.IsNullOrEmpty(parts[3]) && int.TryParse(parts[3], out result))
				{
					info.userId = result;
				}
				info.role = GetRole(parts[1]);
				if (ConnectionRole.UnattendedSharer.Equals(info.role))
				{
					// Replaces any display name taken from args[1] with machine name and session
					// id, for example "PC#1".
					info.DisplayName = $"{computerName}#{Process.GetCurrentProcess().SessionId}";
				}
				info.roomId = parts[2];
				log.Debug("Parsed Relay Hostname: " + info.relayHostname);
				log.Debug("Parsed Role: " + Enum.GetName(typeof(ConnectionRole), info.role));
				log.Debug("Parsed Room ID: " + info.roomId);
				return true;
			}
			catch (Exception ex)
			{
				log.Error("An error occurred while parsing parameters", ex);
			}
			return false;
		}
	}
}
