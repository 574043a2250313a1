/*
 * Implements the system-info interface from macOS sources. The registry members do nothing, and
 * screen metrics come from NSScreen. The machine identifier is the hardware serial number parsed
 * from ioreg output.
 */
using System;
using System.Text.RegularExpressions;
using Common.Client.Interfaces;
using Serilog;

namespace Common.Client.Mac.Helpers
{
    public class SystemInfoHelperMac : ISystemInfoHelper
    {
        /// <summary>
        /// Reads return an empty string whatever default is passed, and the write and delete
        /// members return at once.
        /// </summary>
        public object RegRead(string keyName, string valueName, object defaultValue)
        {
            return string.Empty;
        }

        public void RegWrite(string keyName, string valueName, object value, object rawValueKind)
        {
        }

        public void RegDelete(object rawKey, string keyPath, string valueName)
        {
        }

        public string GetOsVersionName(Action<string> log)
        {
            return Environment.OSVersion.ToString();
        }

        /// <summary>
        /// NSScreen frames are in points, so on a 2x Retina display this is half the pixel width.
        /// </summary>
        public int GetMainScreenWidth()
        {
            return (int)AppKit.NSScreen.MainScreen.Frame.Width;
        }

        public int GetMainScreenHeight()
        {
            return (int)AppKit.NSScreen.MainScreen.Frame.Height;
        }

        public int GetNumberOfMonitors()
        {
            return AppKit.NSScreen.Screens.Length;
        }

        public string GetMachineName()
        {
            return Environment.MachineName;
        }

        public string GetUsername()
        {
            return Environment.UserName;
        }

        public string GetMachineGuid()
        {
            string result = string.Empty;
            // Captures the run of non-space characters in the quoted value after
            // IOPlatformSerialNumber.
            Regex pattern = new Regex(@"""IOPlatformSerialNumber"" = ""(\S+)""");
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo = new System.Diagnostics.ProcessStartInfo("/usr/sbin/ioreg", "-c IOPlatformExpertDevice")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };

                using (process)
                {
                    process.Start();
                    // Output is read to the end before WaitForExit so the child cannot stall on a
                    // full pipe. With no match, Captures[0] throws and the catch leaves an empty
                    // string.
                    result = pattern.Match(process.StandardOutput.ReadToEnd()).Groups[1].Captures[0].Value;
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to retrieve Machine Guid", ex);
            }
            return result;
        }
    }
}
