using ProLink.Core;
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.Infrastructure
{
    public class ApplicationTextTests
    {
        /// <summary>
        /// The resource provider as the start (ProLink Bootstrapper) creates it, with the language of
        /// Settings.ini, gives the texts of Application.lang instead of the keys: a refused connect's message and
        /// the shell's simulation button.
        /// </summary>
        [Fact]
        public void StartProvider_GivesTheTextsOfTheSettingsLanguage()
        {
            var provider = new ResourceProvider();
            provider.SetCurrentUICulture(ProLinkSettings.Language);

            Assert.Equal("No device was found. Check the connection settings and the wiring, and try again.",
                provider.GetString("DeviceNotFound_Message"));
            Assert.Equal("Simulate Device", provider.GetString("SimulateDevice"));
        }
    }
}
