using System;
using System.IO;
using Common.Client;
using Relay;
using Xunit;

namespace Common.Client.Tests
{
    public class UpdateCheckTests
    {
        [Fact]
        public void IsUpdateNeeded_ComparesWithServedVersion()
        {
            Assert.False(Product.IsUpdateNeeded(out string latest));
            Assert.Equal("0.0.0.0", latest);

            string folder = Path.Combine(Path.GetTempPath(), "downloads-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(folder, "remotesupportv3", "macos"));
            File.WriteAllText(Path.Combine(folder, "remotesupportv3", "macos", "RemoteSupport-version.txt"), "3.2.0.0\r\n");
            new DownloadServer(new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port, folder).Start();
            // Beside the program, not in the working folder (see WorkingFolder)
            string versionFile = Path.Combine(AppContext.BaseDirectory, "RemoteSupport-version.txt");
            try
            {
                File.WriteAllText(versionFile, "3.1.9.9\n");
                Assert.True(Product.IsUpdateNeeded(out latest));
                Assert.Equal("3.2.0.0", latest);

                File.WriteAllText(versionFile, "3.2.0.0");
                Assert.False(Product.IsUpdateNeeded(out latest));
                Assert.Equal("3.2.0.0", Product.CurrentVersion);
                Assert.EndsWith("downloads.example/remotesupportv3/macos/MelvoVoRemoteSupportInstaller.dmg", Product.DownloadUrl);
            }
            finally
            {
                File.Delete(versionFile);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void IsRebranded_WhenNameLacksMaker()
        {
            string name = Product.Name;
            Assert.False(Product.IsRebranded);
            Product.Name = "Acme Support";
            Assert.True(Product.IsRebranded);
            Product.Name = name;
        }
    }
}
