using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Common.Client.Helpers;
using Common.Client.Messages;
using Common.Client.Settings;
using IniParser;
using IniParser.Model;
using Xunit;

namespace Common.Client.Tests
{
    /// <summary>
    /// Points GlobalSettings at a temporary folder with saving on, as when running from
    /// /Applications/, and puts it back afterwards.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid());
        private readonly string directoryPath = GlobalSettings.DirectoryPath;
        private readonly string filePath = GlobalSettings.FilePath;
        private readonly bool canSave = GlobalSettings.CanSave;
        private readonly string machineId = GlobalSettings.MachineId;

        public SettingsTests()
        {
            // Outside /Applications/ the settings are never written
            Assert.False(GlobalSettings.CanSave);
            Assert.False(File.Exists(GlobalSettings.FilePath));
            // Made at the first launch
            Assert.Equal(64, machineId.Length);

            GlobalSettings.DirectoryPath = folder;
            GlobalSettings.FilePath = Path.Combine(folder, "global.ini");
            GlobalSettings.CanSave = true;
            GlobalSettings.Reload();
        }

        public void Dispose()
        {
            GlobalSettings.DirectoryPath = directoryPath;
            GlobalSettings.FilePath = filePath;
            GlobalSettings.CanSave = canSave;
            GlobalSettings.Reload();
            GlobalSettings.MachineId = machineId;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Settings_AreSavedAsUtf16IniAndReloaded()
        {
            GlobalSettings.MachineId = Password.Generate(64);
            GlobalSettings.VideoQuality = VideoQualityMessage.VideoQuality.Low;
            GlobalSettings.AutoUpdate = false;
            GlobalSettings.LastViewerWidthRatio = 0.5f;
            GlobalSettings.RecordingDirectory = "/tmp/recordings";
            GlobalSettings.SharerPassword = "sharer secret";

            byte[] file = File.ReadAllBytes(GlobalSettings.FilePath);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, file[..2]);
            string text = System.Text.Encoding.Unicode.GetString(file);
            Assert.Contains("VideoQuality = Low", text);
            Assert.DoesNotContain("sharer secret", text);

            GlobalSettings.Reload();
            Assert.Equal(VideoQualityMessage.VideoQuality.Low, GlobalSettings.VideoQuality);
            Assert.False(GlobalSettings.AutoUpdate);
            Assert.Equal(0.5f, GlobalSettings.LastViewerWidthRatio);
            Assert.Equal(-1.0f, GlobalSettings.LastViewerHeightRatio);
            Assert.Equal("/tmp/recordings", GlobalSettings.RecordingDirectory);
            Assert.Equal("sharer secret", GlobalSettings.SharerPassword);
        }

        [Fact]
        public void Defaults_AreUsedWhenKeysAreMissing()
        {
            Assert.Equal(VideoQualityMessage.VideoQuality.Automatic, GlobalSettings.VideoQuality);
            Assert.True(GlobalSettings.AutoUpdate);
            Assert.True(GlobalSettings.EnableP2P);
            Assert.False(GlobalSettings.ExpandedMenu);
            Assert.Equal(string.Empty, GlobalSettings.SharerPassword);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Remote Support"), GlobalSettings.RecordingDirectory);
        }

        [Fact]
        public void UnparsableFile_LeavesDefaults()
        {
            File.WriteAllText(GlobalSettings.FilePath, "[Global\nLang = fr", System.Text.Encoding.Unicode);
            GlobalSettings.Reload();

            Assert.Equal(string.Empty, GlobalSettings.Lang);
        }

        [Fact]
        public void UnattendedPassword_IsValidatedOnlyWhenEnabledAndSet()
        {
            GlobalSettings.MachineId = Password.Generate(64);
            Assert.False(GlobalSettings.Unattended.ValidatePassword("secret"));

            GlobalSettings.Unattended.Enable = true;
            Assert.False(GlobalSettings.Unattended.ValidatePassword("secret"));

            GlobalSettings.Unattended.Password = "secret";
            Assert.True(GlobalSettings.Unattended.ValidatePassword("secret"));
            // Nothing in global.ini decrypts it, and the key beside it is the user's alone
            IniData file = new FileIniDataParser().ReadFile(GlobalSettings.FilePath, Encoding.Unicode);
            Assert.ThrowsAny<CryptographicException>(() => SecretHelper.UnattendedPassword.DecryptString(file["Global"]["MachineId"], file["Unattended"]["Password"]));
            Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(Path.Combine(folder, "secret.key")));
            Assert.False(GlobalSettings.Unattended.ValidatePassword("Secret"));
            Assert.False(GlobalSettings.Unattended.ValidatePassword(""));

            GlobalSettings.Unattended.Enable = false;
            Assert.False(GlobalSettings.Unattended.ValidatePassword("secret"));
        }

        [Fact]
        public void PasswordSavedUnderMachineId_StillValidates()
        {
            File.WriteAllText(GlobalSettings.FilePath, "[Global]\nMachineId = m1\n[Unattended]\nEnable = yes\nPassword = " + SecretHelper.UnattendedPassword.EncryptString("m1", "secret"), Encoding.Unicode);
            GlobalSettings.Reload();

            Assert.True(GlobalSettings.Unattended.ValidatePassword("secret"));
        }

        [Fact]
        public void Passwords_DecryptOnlyUnderTheirKey()
        {
            string cipher = SecretHelper.UnattendedPassword.EncryptString("machine-1", "secret");

            Assert.Equal("secret", SecretHelper.UnattendedPassword.DecryptString("machine-1", cipher));
            Assert.NotEqual(cipher, SecretHelper.UnattendedPassword.EncryptString("machine-1", "secret"));
            Assert.ThrowsAny<CryptographicException>(() => SecretHelper.UnattendedPassword.DecryptString("machine-2", cipher));
        }
    }
}
