using System;
using System.Diagnostics;
using log4net;

namespace Common.Client.Models
{
    public class CommandLineArguments
    {
        private static readonly ILog log = LogManager.GetLogger("CommandLineArguments");

        public bool IsUpdate;
        public bool IsOem;
        public bool IsUpdateUnattendedService;
        /// <summary>
        /// Stays 0 unless -wait is followed by an integer.
        /// </summary>
        public int WaitForPid { get; private set; }
        public string UpdateDestinationFolder { get; private set; } = string.Empty;
        public ConnectionInfo Info;
        public bool ForceLiteMode;
        /// <summary>
        /// True once any of the unattended, wake-on-LAN, unattended-password, computer-name,
        /// owner-email or folder-name options is accepted; the plain connection options leave it
        /// false.
        /// </summary>
        public bool IsClientConfiguration { get; private set; }
        public bool EnableUnattended = false;
        /// <summary>
        /// Null means neither wake-on-LAN option appeared; if both appear, the later one wins.
        /// </summary>
        public bool? EnableWakeOnLan = null;
        public string IdToConnectTo = string.Empty;
        public string PasswordToUseToConnectTo = string.Empty;
        public string UnattendedPassword = string.Empty;
        public string ComputerName = string.Empty;
        public string FolderName = string.Empty;
        public string OwnerEmail = string.Empty;
        public bool UpdateChecked = false;

        public CommandLineArguments(string[] args)
        {
            ParseArguments(args);
        }

        private void ParseArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string cmd = args[i].ToLowerInvariant();

                if (string.IsNullOrEmpty(cmd))
                    continue;

                // TryParse reads the URL from args[0] and a display name from args[1], not from
                // the current item, and replaces Info even when it fails; on failure this item
                // drops to the switch and is logged as invalid.
                if (cmd.StartsWith("remotesupport://") && ConnectionInfo.TryParse(args, out Info))
                {
                    // Only the unattended sharer role is allowed here; any other parsed role
                    // aborts construction, with the full argument list in the message.
                    if (!Info.Role.Equals(ConnectionInfo.ConnectionRole.UnattendedSharer))
                        throw new ApplicationException("Arguments used are invalid: " + string.Join(" ", args));
                    continue;
                }

                switch (cmd)
                {
                    case "/enable-unattended":
                        EnableUnattended = true;
                        IsClientConfiguration = true;
                        break;
                    case "/enable-wakeonlan":
                        EnableWakeOnLan = true;
                        IsClientConfiguration = true;
                        break;
                    case "/disable-wakeonlan":
                        EnableWakeOnLan = false;
                        IsClientConfiguration = true;
                        break;
                    case "/unattended-password":
                        // continue inside the switch moves on to the next loop item, so without a
                        // following value the option is ignored.
                        if (args.Length <= i + 1)
                            continue;
                        string passwordValue = args[i + 1];
                        if (string.IsNullOrEmpty(passwordValue))
                            continue;
                        UnattendedPassword = passwordValue;
                        // Skips the consumed value so it is not parsed as an option;
                        // "/computer-name" followed by "" instead leaves ComputerName empty, and
                        // the empty item is then skipped at the top of the loop.
                        ++i;
                        IsClientConfiguration = true;
                        break;
                    case "/computer-name":
                        if (args.Length <= i + 1)
                            continue;
                        string computerNameValue = args[i + 1];
                        if (string.IsNullOrEmpty(computerNameValue))
                            continue;
                        ComputerName = computerNameValue;
                        ++i;
                        IsClientConfiguration = true;
                        break;
                    case "/owner-email":
                        if (args.Length <= i + 1)
                            continue;
                        string ownerValue = args[i + 1];
                        if (string.IsNullOrEmpty(ownerValue))
                            continue;
                        OwnerEmail = ownerValue;
                        ++i;
                        IsClientConfiguration = true;
                        break;
                    case "/folder-name":
                        if (args.Length <= i + 1)
                            continue;
                        string folderNameValue = args[i + 1];
                        if (string.IsNullOrEmpty(folderNameValue))
                            continue;
                        FolderName = folderNameValue;
                        ++i;
                        IsClientConfiguration = true;
                        break;
                    case "/update":
                    case "-update":
                        this.IsUpdate = true;
                        break;
                    case "/oem":
                    case "-oem":
                        this.IsOem = true;
                        break;
                    case "-wait":
                        if (args.Length <= i + 1)
                            continue;
                        string value = args[i + 1];
                        // A non-numeric value is not consumed: "-wait abc" leaves WaitForPid at 0
                        // and then logs "abc" as an invalid argument.
                        if (!int.TryParse(value, out int pid))
                            continue;
                        this.WaitForPid = pid;
                        ++i;
                        break;
                    case "-destinationfolder":
                        if (args.Length <= i + 1)
                            continue;
                        string folderPath = args[i + 1];
                        if (string.IsNullOrEmpty(folderPath))
                            continue;
                        this.UpdateDestinationFolder = folderPath;
                        ++i;
                        break;
                    case "/lite":
                        ForceLiteMode = true;
                        break;
                    case "/support":
                        // Sets a static flag on Product rather than a field of this object, so it
                        // lasts beyond this instance.
                        Product.isMelvoVoSupport = true;
                        break;
                    case "/update-unattended-service":
                    case "/install":
                        IsUpdateUnattendedService = true;
                        break;
                    case "/id":
                        if (args.Length <= i + 1)
                            continue;
                        string idValue = args[i + 1];
                        if (string.IsNullOrEmpty(idValue))
                            continue;
                        this.IdToConnectTo = idValue;
                        ++i;
                        break;
                    case "/password":
                        if (args.Length <= i + 1)
                            continue;
                        string pwdValue = args[i + 1];
                        if (string.IsNullOrEmpty(pwdValue))
                            continue;
                        this.PasswordToUseToConnectTo = pwdValue;
                        ++i;
                        break;
                    case "/update-checked":
                        this.UpdateChecked = true;
                        break;
                    default:
                        log.Debug("Invalid argument: " + cmd);
                        break;
                }
            }
        }
    }
}
