/*
 * Keeps the application's settings in a static INI document loaded from settings/global.ini, with
 * typed properties over its keys. The static constructor decides whether the file may be written,
 * loads it through Reload and creates a machine id when none is stored. Every setter changes the
 * in-memory document and at once rewrites the whole file under a file lock, unless saving is off.
 * The two passwords are stored encrypted with a key that Reload reads from, or writes to, a
 * separate file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Common.Client.Helpers;
using Common.Client.Messages;
using Common.Client.Models;
using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using log4net;

namespace Common.Client.Settings
{
    public static class GlobalSettings
    {
        private static readonly ILog log = LogManager.GetLogger("GlobalSettings");
        /// <summary>
        /// Relative paths, so both files resolve against the process's current directory, which
        /// IsInApplicationFolder checks before saving is allowed.
        /// </summary>
        public static string DirectoryPath = "settings";
        public static string FilePath = Path.Combine(DirectoryPath, "global.ini");
        private static IniData Data;
        /// <summary>
        /// Created only inside Reload's locked step; Save uses it, which holds while CanSave stays
        /// true after a successful Reload.
        /// </summary>
        private static FileIniDataParser parser;
        private static string secretKey;
        public static bool CanSave = true;

        static GlobalSettings()
        {
            // Must come before Reload, which returns early and skips the file when saving is off.
            CanSave = IsInApplicationFolder();
            Reload();
            // First time the application is launched
            if (string.IsNullOrEmpty(MachineId))
            {
                // The setter saves at once. When CanSave is false, a new id is generated on every
                // launch.
                MachineId = Password.Generate(64);
            }
        }

        /// <summary>
        /// Loads the defaults first, then merges the file over them. Keys missing from the file
        /// keep their default values. If the file fails to parse, the error is logged, only the
        /// defaults remain and nothing is written over the file.
        /// The key of the stored passwords is kept apart from global.ini, in secret.key beside it,
        /// which only the user may read; it is made once, and lives in memory only when nothing is
        /// saved.
        /// </summary>
        public static void Reload()
        {
            try
            {
                Data = GetDefaultData();
                // A fresh key is made before the early return, so passwords can still be encrypted
                // in memory when nothing is saved; a key found on disk replaces it below.
                secretKey = Password.Generate(64);

                if (!CanSave)
                    return;

                // The lock is on global.ini's path and covers the directory creation, the read and
                // the key file; Save takes the same lock before writing.
                ConcurrencyHelper.ExecuteWithFileLocked(FilePath, () =>
                {
                    try
                    {
                        // Creating the directory here gives the first save and the key file
                        // somewhere to go.
                        if (!Directory.Exists(DirectoryPath))
                        {
                            Directory.CreateDirectory(DirectoryPath);
                        }

                        parser = new FileIniDataParser();
                        if (File.Exists(FilePath))
                        {
                            try
                            {
                                // The file is read as UTF-16 (Encoding.Unicode), matching the
                                // encoding Save writes with.
                                IniData fileData = parser.ReadFile(FilePath, Encoding.Unicode);
                                // Values from the file override the defaults key by key; keys
                                // absent from the defaults, such as ExpandedMenu, are added as
                                // they appear.
                                Data.Merge(fileData);
                            }
                            catch (ParsingException e)
                            {
                                log.Error($"An error occurred while parsing configuration file: {FilePath}", e);
                                // Rethrown so the outer handlers log it again and turn saving off.
                                throw;
                            }
                        }

                        string keyPath = Path.Combine(DirectoryPath, "secret.key");
                        if (File.Exists(keyPath))
                        {
                            // The key is the file's whole text; it is written below without a
                            // trailing newline.
                            secretKey = File.ReadAllText(keyPath);
                        }
                        else
                        {
                            // CreateNew fails if the file already exists; the Unix mode gives the
                            // owner read and write only.
                            using (var writer = new StreamWriter(keyPath, new FileStreamOptions { Mode = FileMode.CreateNew, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
                            {
                                writer.Write(secretKey);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error($"An error occurred while parsing configuration file: {FilePath}", e);
                        throw;
                    }
                });
            }
            catch (Exception e)
            {
                log.Error("An error occurred while reloading global settings", e);
                // The file is kept as it is for this run, rather than overwritten with the defaults
                CanSave = false;
            }
        }

        private static bool IsInApplicationFolder()
        {
            // True only for a working directory starting with /Applications/; anything under
            // /Volumes/, where macOS mounts volumes, is excluded.
            return !System.Text.RegularExpressions.Regex.IsMatch(Environment.CurrentDirectory, "^/Volumes/") &&
                   System.Text.RegularExpressions.Regex.IsMatch(Environment.CurrentDirectory, "^/Applications/");
        }

        private static IniData GetDefaultData()
        {
            // Every key a property reads by indexer has a default here, so the Global and
            // Unattended sections always exist after Reload; ExpandedMenu and "Recorded sessions"
            // have none and read as empty until set.
            IniData iniData = new IniData();

            iniData.Sections.AddSection("Global");
            iniData["Global"].AddKey("Lang", "");
            iniData["Global"].AddKey("VideoQuality", Enum.GetName(typeof(VideoQualityMessage.VideoQuality), VideoQualityMessage.VideoQuality.Automatic));
            iniData["Global"].AddKey("AutoUpdate", "yes");
            iniData["Global"].AddKey("MachineId", "");
            iniData["Global"].AddKey("SignatureGuid", "");
            iniData["Global"].AddKey("SignatureKey", "");
            iniData["Global"].AddKey("LastConnections", "");
            iniData["Global"].AddKey("LastViewerLocationXRatio", "");
            iniData["Global"].AddKey("LastViewerLocationYRatio", "");
            iniData["Global"].AddKey("LastViewerWidthRatio", "");
            iniData["Global"].AddKey("LastViewerHeightRatio", "");
            iniData["Global"].AddKey("SharerPassword", "");
            iniData["Global"].AddKey("EnableP2P", "yes");

            iniData.Sections.AddSection("Unattended");
            iniData["Unattended"].AddKey("Enable", "no");
            iniData["Unattended"].AddKey("Password", "");
            iniData["Unattended"].AddKey("StopService", "yes");
            iniData["Unattended"].AddKey("Is Wakeonlan Enabled", "no");

            iniData.Sections.AddSection("Beta");

            return iniData;
        }

        /// <summary>
        /// Writes the whole document, not only the changed key; failures are logged and swallowed,
        /// so a setter never throws for an I/O error and the value then lives only in memory.
        /// </summary>
        private static void Save()
        {
            if (!CanSave)
                return;

            try
            {
                ConcurrencyHelper.ExecuteWithFileLocked(FilePath, () =>
                {
                    try
                    {
                        // Uses the parser created by Reload, with the same UTF-16 encoding used
                        // for reading.
                        parser.WriteFile(FilePath, Data, Encoding.Unicode);
                    }
                    catch (Exception e)
                    {
                        log.Error("An error occurred while saving global.ini file", e);
                    }
                });
            }
            catch (Exception e)
            {
                log.Error("An error occurred while saving global settings", e);
            }
        }

        /// <summary>
        /// Passwords saved before the key had a file of its own were encrypted under MachineId:
        /// they still decrypt, and are encrypted under the key when next set.
        /// </summary>
        private static string Decrypt(string cipher)
        {
            try
            {
                return SecretHelper.UnattendedPassword.DecryptString(secretKey, cipher);
            }
            catch (CryptographicException)
            {
                // If this second attempt also fails, its exception reaches the caller of the
                // getter.
                return SecretHelper.UnattendedPassword.DecryptString(MachineId, cipher);
            }
        }

        private static string GetValue(string section, string keyName)
        {
            string value = string.Empty;
            // Unlike the indexer used by the setters, this returns an empty string for a missing
            // section or key.
            if (Data.Sections.ContainsSection(section) && Data[section].ContainsKey(keyName))
            {
                value = Data[section][keyName];
            }
            return value;
        }

        private static void SetValue(string section, string keyName, string value)
        {
            // Same effect as the inline setters below: the section must exist, and the whole file
            // is saved.
            Data[section][keyName] = value;
            Save();
        }

        public static string MachineId
        {
            get { return GetValue("Global", "MachineId"); }
            // Uses the indexer rather than GetValue; the Global section exists because the
            // defaults always add it.
            set { Data["Global"]["MachineId"] = value; Save(); }
        }

        public static string SignatureKey
        {
            get { return GetValue("Global", "SignatureKey"); }
            set { Data["Global"]["SignatureKey"] = value; Save(); }
        }

        public static Guid SignatureGuid
        {
            get
            {
                // Reads as Guid.Empty when the stored text is empty or not a valid Guid.
                if (Guid.TryParse(GetValue("Global", "SignatureGuid"), out Guid guid))
                {
                    return guid;
                }
                return Guid.Empty;
            }
            set { Data["Global"]["SignatureGuid"] = value.ToString(); Save(); }
        }

        public static string Lang
        {
            get { return GetValue("Global", "Lang"); }
            set { Data["Global"]["Lang"] = value; Save(); }
        }

        public static bool AutoUpdate
        {
            // Only the exact text "yes" counts as true; "Yes" or "1" read as false, as for every
            // yes/no key here.
            get { return "yes".Equals(GetValue("Global", "AutoUpdate")); }
            set { Data["Global"]["AutoUpdate"] = value ? "yes" : "no"; Save(); }
        }

        public static float LastViewerWidthRatio
        {
            get
            {
                // -1 stands for no usable stored ratio. Parsing and the setter's ToString both use
                // the current culture, so a value written as "0,5" reads back only under a culture
                // with a comma decimal separator.
                string value = GetValue("Global", "LastViewerWidthRatio");
                try { return float.Parse(value); }
                catch { }
                return -1.0f;
            }
            set { Data["Global"]["LastViewerWidthRatio"] = value.ToString(); Save(); }
        }

        public static float LastViewerHeightRatio
        {
            get
            {
                string value = GetValue("Global", "LastViewerHeightRatio");
                try { return float.Parse(value); }
                catch { }
                return -1.0f;
            }
            set { Data["Global"]["LastViewerHeightRatio"] = value.ToString(); Save(); }
        }

        public static float LastViewerLocationXRatio
        {
            get
            {
                string value = GetValue("Global", "LastViewerLocationXRatio");
                try { return float.Parse(value); }
                catch { }
                return -1.0f;
            }
            set { Data["Global"]["LastViewerLocationXRatio"] = value.ToString(); Save(); }
        }

        public static float LastViewerLocationYRatio
        {
            get
            {
                string value = GetValue("Global", "LastViewerLocationYRatio");
                try { return float.Parse(value); }
                catch { }
                return -1.0f;
            }
            set { Data["Global"]["LastViewerLocationYRatio"] = value.ToString(); Save(); }
        }

        public static bool ExpandedMenu
        {
            get { return "yes".Equals(GetValue("Global", "ExpandedMenu")); }
            // No default exists for this key, so it reads as false until first set.
            set { Data["Global"]["ExpandedMenu"] = value ? "yes" : "no"; Save(); }
        }

        public static VideoQualityMessage.VideoQuality VideoQuality
        {
            // Uses the indexer and Enum.Parse directly, so a name in the file that is not a member
            // of the enum throws here.
            get { return (VideoQualityMessage.VideoQuality)Enum.Parse(typeof(VideoQualityMessage.VideoQuality), Data["Global"]["VideoQuality"]); }
            set
            {
                Data["Global"]["VideoQuality"] = Enum.GetName(typeof(VideoQualityMessage.VideoQuality), value);
                Save();
            }
        }

        public static string LastConnections
        {
            get { return GetValue("Global", "LastConnections"); }
            set { Data["Global"]["LastConnections"] = value; Save(); }
        }

        /// <summary>
        /// Encrypted under the key that Reload keeps apart from global.ini.
        /// </summary>
        public static string SharerPassword
        {
            get
            {
                // An empty stored value returns empty without decrypting.
                string pwd = GetValue("Global", "SharerPassword");
                if (string.IsNullOrEmpty(pwd))
                    return string.Empty;
                return Decrypt(pwd);
            }
            // Every set re-encrypts under the current key, moving an older machine-id ciphertext
            // onto it.
            set { Data["Global"]["SharerPassword"] = SecretHelper.UnattendedPassword.EncryptString(secretKey, value); Save(); }
        }

        public static bool EnableP2P
        {
            get { return "yes".Equals(GetValue("Global", "EnableP2P")); }
            set { Data["Global"]["EnableP2P"] = value ? "yes" : "no"; Save(); }
        }

        public static string RecordingDirectory
        {
            get
            {
                // Falls back to a "Remote Support" folder on the desktop without saving it.
                string val = GetValue("Global", "Recorded sessions");
                if (string.IsNullOrEmpty(val))
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Remote Support");
                else
                    return val;
            }
            set { Data["Global"]["Recorded sessions"] = value; Save(); }
        }

        public static class Unattended
        {
            public static bool Enable
            {
                get
                {
                    return "yes".Equals(GetValue("Unattended", "Enable"));
                }
                set
                {
                    Data["Unattended"]["Enable"] = value ? "yes" : "no";
                    Save();
                }
            }

            public static bool IsWakeOnLanEnabled
            {
                get
                {
                    // The key name contains spaces and must match the default "Is Wakeonlan
                    // Enabled" exactly.
                    return "yes".Equals(GetValue("Unattended", "Is Wakeonlan Enabled"));
                }
                set
                {
                    Data["Unattended"]["Is Wakeonlan Enabled"] = value ? "yes" : "no";
                    Save();
                }
            }

            public static string Password
            {
                get
                {
                    string pwd = GetValue("Unattended", "Password");
                    if (string.IsNullOrEmpty(pwd))
                        return string.Empty;

                    return Decrypt(pwd);
                }
                set
                {
                    Data["Unattended"]["Password"] = SecretHelper.UnattendedPassword.EncryptString(secretKey, value);
                    Save();
                }
            }

            /// <summary>
            /// Returns false when unattended access is off, the given password is empty or no
            /// password is stored; otherwise it compares the decrypted stored password with an
            /// ordinal, case-sensitive match.
            /// </summary>
            public static bool ValidatePassword(string password)
            {
                if (!Enable)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(password))
                {
                    log.Error("Cannot validate password as the provided password is empty");
                    return false;
                }

                // Password is decrypted on each read, twice on the success path.
                if (string.IsNullOrEmpty(Password))
                {
                    log.Error("Cannot validate password as the unattended password is not set");
                    return false;
                }

                return Password.Equals(password);
            }
        }
    }
}
