/*
 * Checks that APIConfig round-trips its own API key along with the base settings through a file,
 * and that CopyFrom copies only what the source type has.
 */
using System;
using System.IO;

using SyteVia.API.Configuration;
using SyteVia.Common.Client;
using SyteVia.Common.Types;
using Xunit;

namespace SyteVia.Tests
{
    public class APIConfigTests
    {
        private class TestConfig : APIConfig
        {
            public TestConfig(string fileName) : base(fileName)
            {
            }
        }

        [Fact]
        public void SavedSettingsLoadIntoANewInstance()
        {
            // A fresh file name for each run keeps runs from colliding; the finally block removes
            // the file even if an assert fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config.dat");
            try
            {
                new TestConfig(path) { Culture = "de-DE", HasSmartClient = true, APIKey = "key-1" }.Save();

                TestConfig loaded = new TestConfig(path);
                loaded.Load();

                Assert.Equal("de-DE", loaded.Culture);
                Assert.True(loaded.HasSmartClient);
                Assert.Equal("key-1", loaded.APIKey);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CopyFromTakesTheKeyOnlyFromAnotherAPIConfig()
        {
            // The file names a, b and c are never opened, because this test neither loads nor
            // saves.
            TestConfig config = new TestConfig("a") { Culture = "en-US", HasSmartClient = false, APIKey = "own" };

            config.CopyFrom(new TestConfig("b") { Culture = "fr-FR", HasSmartClient = true, APIKey = "other" }, new CloneParameters());
            Assert.Equal("fr-FR", config.Culture);
            Assert.True(config.HasSmartClient);
            Assert.Equal("other", config.APIKey);

            // A plain ClientStaticConfig has no key, so culture and HasSmartClient are overwritten
            // while APIKey keeps the value taken from b.
            config.CopyFrom(new ClientStaticConfig("c") { Culture = "it-IT", HasSmartClient = false }, new CloneParameters());
            Assert.Equal("it-IT", config.Culture);
            Assert.False(config.HasSmartClient);
            Assert.Equal("other", config.APIKey);
        }
    }
}
