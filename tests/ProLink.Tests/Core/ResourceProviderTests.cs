/*
 * Three tests drive ResourceProvider: lookups in the en-US strings, the fallback to English for a
 * culture without a file, and a new provider still loading after another one was disposed.
 */
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.Core
{
    public class ResourceProviderTests
    {
        [Fact]
        public void GetString_ReadsApplicationLang_AndReturnsTheKeyWhenMissing()
        {
            var provider = new ResourceProvider();
            provider.SetCurrentUICulture("en-US");

            Assert.Equal("ProLink III", provider.GetString("ProLinkIII"));
            Assert.Equal("NoSuchKey", provider.GetString("NoSuchKey"));
            // A whitespace key gives an empty string, not the key echoed back as a missing key
            // does.
            Assert.Equal("", provider.GetString(" "));
        }

        [Fact]
        public void SetCurrentUICulture_FallsBackToEnglishForACultureWithoutAFile()
        {
            var provider = new ResourceProvider();
            provider.SetCurrentUICulture("xx-XX");

            Assert.Equal("ProLink III", provider.GetString("ProLinkIII"));
        }

        [Fact]
        public void SetCurrentUICulture_StillLoadsAfterAnotherProviderWasDisposed()
        {
            new ResourceProvider().Dispose();
            var provider = new ResourceProvider();
            provider.SetCurrentUICulture("en-US");

            Assert.Equal("ProLink III", provider.GetString("ProLinkIII"));
        }
    }
}
