using log4net;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Common.Client
{
    public static class Product
    {
        private static readonly ILog log = LogManager.GetLogger("Product");

        /// <summary>
        /// Writable at runtime; IsRebranded re-reads it on every access.
        /// </summary>
        public static string Name = "MelvoVo Remote Support";
        public static object Logo;
        public static string LogoPath = string.Empty;
        public static string Subtitle = "";
        public static readonly string DefaultUrlBuyNow = "https://vendor.example/pricing/remote-support";
        /// <summary>
        /// Starts at the default, which stays available in DefaultUrlBuyNow for comparison or
        /// reset.
        /// </summary>
        public static string UrlBuyNow = DefaultUrlBuyNow;

        /// <summary>
        /// Set once in the static constructor.
        /// </summary>
        private static string RemoteSupportVersionTextFilePath;

        internal const string RalleToRegistryKey = @"HKEY_CURRENT_USER\Software\" + "RalleTo";
        /// <summary>
        /// Nests a RemoteSupport subkey under the key above, both under HKEY_CURRENT_USER.
        /// </summary>
        internal const string RemoteSupportRegistryKey = RalleToRegistryKey + @"\RemoteSupport";
        public static bool isMelvoVoSupport = false;

        /// <summary>
        /// Starts as macOS; it picks the URLs used by LatestVersionAvailable and DownloadUrl.
        /// </summary>
        public static OperatingSystemName OSName = OperatingSystemName.MacOs;
        public static readonly int TrialDurationDays = 15;

        static Product()
        {
            // Windows version info file, beside the program whatever the working directory
            RemoteSupportVersionTextFilePath = Path.Combine(AppContext.BaseDirectory, "RemoteSupport-version.txt");
        }

        /// <summary>
        /// Returns true if Product is rebranded, meaning it does not contains "MelvoVo" in its visible Name
        /// (case insensitive), that is, it contains an OEM brand.
        /// This condition will be used to know if advertising content related to MelvoVo must be hidden or not.
        /// </summary>
        public static bool IsRebranded => Name.IndexOf("melvovo", StringComparison.InvariantCultureIgnoreCase) == -1;

        /// <summary>
        /// Each read runs the checks again and may change ServicePointManager.SecurityProtocol for
        /// the whole process.
        /// </summary>
        internal static string Protocol
        {
            get
            {
                // Force TLS 1.2 in .NET framework 4.0 and above
                string protocol = "http://";
                // Passes for version 6.2 or later, e.g. 6.1 skips this branch while 6.2 and 10.0
                // enter it.
                if (Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 1)) // https://docs.microsoft.com/en-us/dotnet/framework/network-programming/tls
                {
                    try
                    {
                        // ORs TLS 1.2 into the current set, keeping the protocols already enabled.
                        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; // https://stackoverflow.com/a/28424027/3876222
                        protocol = "https://";
                    }
                    catch (NotSupportedException)
                    {
                    }
                }
                // Safer protocol guarantee if TLS 1.2 is not supported
                if (protocol == "http://")
                {
                    try
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; // https://stackoverflow.com/a/29943248/3876222
                        protocol = "https://";
                    }
                    catch (NotSupportedException)
                    {
                    }
                }
                return protocol;
            }
        }

        public static string LatestVersionAvailable
        {
            get
            {
                string url = string.Empty;
                // An unsupported OS throws before the try, so the caller gets that exception.
                switch (OSName)
                {
                    case OperatingSystemName.Windows:
                        url = @"http://downloads.example/remotesupportv3/RemoteSupport-version.txt";
                        break;
                    case OperatingSystemName.MacOs:
                        url = @"http://downloads.example/remotesupportv3/macos/RemoteSupport-version.txt";
                        break;
                    default:
                        throw new PlatformNotSupportedException();
                }
                var request = new Uri(url);
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromSeconds(20);
                        // Blocks on the async download with a 20-second timeout and strips CR and
                        // LF from both ends.
                        return httpClient.GetStringAsync(request).Result.Trim(new char[] { '\r', '\n' });
                    }
                }
                catch (Exception ex)
                {
                    log.Error("An error occurred while trying to fetch latest version available", ex);
                    return "0.0.0.0";
                }
            }
        }

        public static string DownloadUrl
        {
            get
            {
                string url = string.Empty;
                switch (OSName)
                {
                    case OperatingSystemName.Windows:
                        url = Protocol + @"downloads.example/remotesupportv3/data/RemoteSupport.exe";
                        // Replace removes each "/data" in the string, so the executable is fetched
                        // from one folder higher.
                        if (!IsRebranded)
                        {
                            // Special case for Harmony compatibility versions. To work properly with Harmony installer and update process,
                            // we need to remove "/data" at the end of download url
                            url = url.Replace("/data", "");
                        }
                        break;
                    case OperatingSystemName.MacOs:
                        url = Protocol + @"downloads.example/remotesupportv3/macos/MelvoVoRemoteSupportInstaller.dmg";
                        break;
                    default:
                        throw new PlatformNotSupportedException();
                }
                return url;
            }
        }

        public static string CurrentVersion
        {
            get
            {
                string currentVersion = "0.0.0.0";
                if (File.Exists(RemoteSupportVersionTextFilePath))
                {
                    try
                    {
                        currentVersion = File.ReadAllText(RemoteSupportVersionTextFilePath).Trim(new char[] { '\r', '\n' });
                    }
                    catch (Exception ex)
                    {
                        log.Error("An error occurred while reading RemoteSupport version from file", ex);
                    }
                }
                return currentVersion;
            }
        }

        public static bool IsUpdateNeeded(out string latestVersionAvailable)
        {
            // Stays empty if fetching throws, e.g. for an unsupported OS.
            latestVersionAvailable = string.Empty;
            try
            {
                latestVersionAvailable = LatestVersionAvailable;
                string currentVersion = CurrentVersion;
                log.Debug("Current client version: " + currentVersion);
                log.Debug("Latest client version available: " + latestVersionAvailable);
                // Compares by System.Version, so 1.10.0 ranks above 1.9.0; a string that is not a
                // valid version makes the constructor throw, and the catch returns false.
                return (!string.IsNullOrEmpty(latestVersionAvailable) && !string.IsNullOrEmpty(currentVersion) && new Version(currentVersion) < new Version(latestVersionAvailable));
            }
            catch (Exception ex)
            {
                log.Error("Failed to check for updates", ex);
                return false;
            }
        }
    }
}
