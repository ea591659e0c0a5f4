using System;
using System.IO;
using System.Linq;
using System.Xml;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Xunit;

namespace Velledex.Tests.ConfigurationManagement
{
    /// <summary>
    /// The configuration index (021) that the PC store and the unit's copy keep in ConfigToc.xml.
    /// </summary>
    public class ConfigTocTests : IDisposable
    {
        private readonly string _store = Path.Combine(Path.GetTempPath(), "configtoc-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_store, true);
        }

        internal static ConfigTocEntry Entry(string name, string mfgIdNum = "38", string devTypeNum = "57507", string devRev = "2", string tag = "TAG")
        {
            return new ConfigTocEntry
            {
                Name = name, MfgId = "Maker", MfgIdNum = mfgIdNum, DevType = "Transmitter", DevTypeNum = devTypeNum,
                DevRev = devRev, Protocol = "HART", ProtocolRev = "7", Tag = tag, Descriptor = "desc", DevId = "1234"
            };
        }

        [Fact]
        public void ADeviceFindsConfigurationsUpToItsRevisionAndFromProtocol7ThoseUnderItsShortTypeAndANameHasOneEntry()
        {
            var toc = new ConfigToc(_store, false);
            toc.Add(Entry("Rev2", devRev: "2"));
            toc.Add(Entry("Rev5", devRev: "5"));
            toc.Add(Entry("NoRev", devRev: "x"));
            toc.Add(Entry("Short", devTypeNum: "163", devRev: "1"));
            toc.Add(Entry("OtherMaker", mfgIdNum: "17", devRev: "1"));
            const string quoted = "Say \"it's\"";
            Assert.True(toc.Add(Entry(quoted, mfgIdNum: "17", tag: "first")));
            Assert.True(toc.Add(Entry(quoted, mfgIdNum: "17", tag: "second")));

            var reread = new ConfigToc(_store, false);
            Assert.Equal(new[] { "Rev2" }, reread.Get(38, 57507, 3, 6).Select(e => e.Name));
            Assert.Equal(new[] { "Rev2", "Short" }, reread.Get(38, 57507, 3, 7).Select(e => e.Name));
            Assert.Equal(new[] { "Rev2", "Rev5", "NoRev" }, reread.Get("38", "57507").Select(e => e.Name));
            Assert.Equal(6, reread.Get().Count);
            Assert.Equal("second", reread.Get(quoted.ToUpperInvariant()).Tag);
            Assert.True(reread.Delete(quoted));
            Assert.False(reread.Delete(quoted));
            Assert.Null(new ConfigToc(_store, false).Get(quoted));
        }

        [Fact]
        public void AnUnreadableIndexIsKeptAndTheLoadFailureIsPassedOn()
        {
            Directory.CreateDirectory(_store);
            var file = Path.Combine(_store, TocConstants.ConfigTocFile);
            File.WriteAllText(file, "<ConfigTOC><ConfigTocEntry");

            Assert.Throws<XmlException>(() => new ConfigToc(_store, false));
            Assert.Equal("<ConfigTOC><ConfigTocEntry", File.ReadAllText(file));
        }

        [Fact]
        public void AConfigurationFileIsIndexedFromTheEntryItCarries()
        {
            Directory.CreateDirectory(_store);
            var config = Path.Combine(_store, "Pump1.xml");
            File.WriteAllText(config,
                "<DataSource><SystemIds><SystemId><ConfigTocEntry Name=\"Pump1\" MfgId=\"Maker\" MfgIdNum=\"38\" DevType=\"Pump\" " +
                "DevTypeNum=\"9\" DevRev=\"4\" Protocol=\"HART\" ProtocolRev=\"7\" Tag=\"PT-1\" Descriptor=\"d\" Kind=\"Device\" " +
                "DateModified=\"01/02/20 3:04:05 +00:00\" DevId=\"77\" /></SystemId></SystemIds></DataSource>");

            var toc = new ConfigToc(_store, false);
            Assert.True(toc.Add(config));

            var entry = new ConfigToc(_store, false).Get("Pump1");
            Assert.Equal("PT-1", entry.Tag);
            Assert.Equal(ConfigKind.Device, entry.Kind);
            Assert.Equal("9", entry.DevTypeNum);
        }
    }
}
