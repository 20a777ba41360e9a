/*
 * Checks DDConfig.FromXML against temporary files: its defaults when the file is missing, how
 * values and a nested font are read, how injected script and iframe blocks are stripped, and a
 * null result for malformed XML. SetThreadCulture is checked with and without a usable culture.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;

using SyteVia.DriverDetective.Common;
using Xunit;

namespace SyteVia.Tests
{
    public class DDConfigTests
    {
        private const string Values =
            "<config><resellerID>42</resellerID><distributorName>Acme</distributorName><productName>Acme Drivers</productName>" +
            "<scanButtonFont><fontName>Sans</fontName><fontSize>14</fontSize><fontStyle>Bold</fontStyle></scanButtonFont></config>";

        private static DDConfig Load(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config.dat");
            File.WriteAllText(path, text);
            try
            {
                // The finally block deletes the file even when FromXML throws.
                return DDConfig.FromXML(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingFileGivesTheDefaults()
        {
            DDConfig config = DDConfig.FromXML(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat"));

            Assert.False(config.IsReseller);
            Assert.Equal("Driver Detective", config.ProductName);
            Assert.True(config.HasSmartClient);
        }

        [Fact]
        public void ValuesInTheFileAreLoaded()
        {
            DDConfig config = Load(Values);

            Assert.Equal(42, config.ResellerID);
            Assert.Equal("Acme", config.DistributorName);
            Assert.Equal("Acme Drivers", config.ProductName);
            Assert.Equal(14f, config.ScanButtonFont.Size);
            Assert.Equal(FontStyle.Bold, config.ScanButtonFont.Style);
        }

        [Fact]
        public void InjectedScriptBlocksAreStripped()
        {
            // The script block holds an unclosed x element that would break XML parsing, so it
            // must be stripped before the file is parsed. The mixed case of SCRIPT and IFRAME
            // checks that matching ignores case.
            DDConfig config = Load("<SCRIPT type=\"text/javascript\">document.write('<x>');</script>" +
                Values.Replace("<productName>", "<iframe src=\"http://x\"></IFRAME><productName>"));

            Assert.Equal("Acme Drivers", config.ProductName);
        }

        [Fact]
        public void UnreadableXmlGivesNull()
        {
            // resellerID is never closed; FromXML is expected to return null rather than throw.
            Assert.Null(Load("<config><resellerID>42</config>"));
        }

        [Fact]
        public void SetThreadCultureAppliesOnlyAGoodCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // With no culture set, or an unknown culture name, the thread culture must stay as
                // it was.
                Assert.False(new DDConfig().SetThreadCulture());
                Assert.False(new DDConfig { Culture = "no-such-culture-xx" }.SetThreadCulture());
                Assert.True(new DDConfig { Culture = "de-DE" }.SetThreadCulture());
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                // The UI culture is restored so that later tests on this thread are not affected.
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
