/*
 * Builds a machine fingerprint by joining the machine name, the hardware serial from
 * SystemInfoHelperMac and, optionally, the user name with hyphens. It hashes that string with
 * SHA-256 into uppercase hex and caps the result at 256 characters. Any failure is logged and
 * yields an empty string.
 */
using System;
using Serilog;
using System.Security.Cryptography;
using System.Text;
using Common.Client.Interfaces;

namespace Common.Client.Mac.Helpers
{
    public class FingerprintHelperMac : IFingerprintHelper
    {
        private const int MaxHashLength = 256;

        public string Get(bool withUsername)
        {
            string hash = "";
            try
            {
                // If building or hashing throws, hash keeps its empty start value, so callers get
                // an empty string rather than an exception.
                hash = GetHash(GetFingerprint(withUsername));
                Log.Debug("Hashed Fingerprint: " + hash);
            }
            catch (Exception ex)
            {
                Log.Error("An error occurred while retrieving fingerprint", ex);
            }

            return hash.Length <= MaxHashLength ? hash : hash.Substring(0, MaxHashLength);
        }

        private static string GetFingerprint(bool withUsername)
        {
            var systemInfoHelper = new SystemInfoHelperMac();

            return systemInfoHelper.GetMachineName() + "-" + systemInfoHelper.GetMachineGuid()
                   + (withUsername ? "-" + systemInfoHelper.GetUsername() : "");
        }

        private static string GetHash(string fingerprint)
        {
            if (string.IsNullOrEmpty(fingerprint))
            {
                return fingerprint;
            }

            var hashString = "";

            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(fingerprint);

                using var hashProvider = new SHA256CryptoServiceProvider();
                // Each byte becomes two uppercase hex digits, so the 32 hash bytes give 64
                // characters.
                foreach (var b in hashProvider.ComputeHash(buffer))
                {
                    hashString += string.Format("{0:X2}", b);
                }
            }
            catch (Exception ex)
            {
                Log.Error("An error occurred while hashing fingerprint", ex);
            }

            return hashString;
        }
    }
}
