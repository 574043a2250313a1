using Common.Client;
using Xunit;

namespace Common.Client.Tests
{
    public class LangTests
    {
        [Fact]
        public void Translate_UsesCurrentLangThenEnglishThenUpperCaseKey()
        {
            Assert.Equal("English", Lang.AvailableLangs["en"].Name);
            Assert.Equal("Français", Lang.AvailableLangs["fr"].Name);
            Assert.Equal("en", Lang.Current);
            Assert.Equal("Connected to the relay server", Lang.Translate("V1", "ConnectedToRelayServer"));

            Lang.Current = "fr";
            try
            {
                Assert.Equal("Système", Lang.Translate("V1", "System"));
                Assert.Equal("Connected to the relay server", Lang.Translate("V1", "ConnectedToRelayServer"));
                Assert.Equal("NOSUCHKEY", Lang.Translate("V1", "NoSuchKey"));
                Assert.Equal("SYSTEM", Lang.Translate("V9", "System"));
            }
            finally
            {
                Lang.Current = "en";
            }
        }
    }
}
