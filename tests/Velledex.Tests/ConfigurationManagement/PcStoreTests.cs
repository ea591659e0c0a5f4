using System;
using System.IO;
using System.Linq;
using System.Text;
using ConfigurationManagementApp.BaseClasses;
using ConfigurationManagementApp.Interfaces;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Utility.Log;
using Xunit;

namespace Velledex.Tests.ConfigurationManagement
{
    /// <summary>
    /// The PC-side jobs of the Configuration Management App (018) on a store folder made here:
    /// Master holds the main window (WPF) and cannot be loaded under Mono, so each job runs through
    /// the platform and file manager that Master calls, in the order Master calls them.
    /// </summary>
    public class PcStoreTests : IDisposable
    {
        private readonly string _store = Path.Combine(Path.GetTempPath(), "cma-tests-" + Guid.NewGuid().ToString("N"));
        private readonly FileManager _fileManager = new FileManager(LogManager.Logger);
        private readonly IPcPlatform _pc;

        public PcStoreTests()
        {
            Directory.CreateDirectory(_store);
            // PcPlatform is internal; Master creates it over the bootstrapper's FileManager.
            var type = typeof(FileManager).Assembly.GetType("ConfigurationManagementApp.BaseClasses.PcPlatform");
            _pc = (IPcPlatform)Activator.CreateInstance(type, _fileManager, LogManager.Logger);
            _pc.PcDirPath = _store;
        }

        public void Dispose()
        {
            Directory.Delete(_store, true);
        }

        private string StoreConfig(string name, string content = "<DataSource />")
        {
            var path = Path.Combine(_store, name + ".xml");
            File.WriteAllText(path, content);
            _fileManager.FileEncryption.EncryptFile(path);
            return path;
        }

        [Fact]
        public void TheListHoldsTheStoreIndexEntriesAndLeavesTheIndexAsItIs()
        {
            var toc = new ConfigToc(_store, false);
            toc.Add(ConfigTocTests.Entry("Pump1"));
            toc.Add(ConfigTocTests.Entry("Valve2", tag: "FV-2"));
            toc.Add(ConfigTocTests.Entry("Gone"));
            StoreConfig("Pump1");
            StoreConfig("Valve2");

            var index = File.ReadAllText(Path.Combine(_store, TocConstants.ConfigTocFile));

            _pc.Init();

            Assert.Equal(new[] { "Gone", "Pump1", "Valve2" }, _pc.GetConfigList().Select(e => e.Name).OrderBy(n => n));
            Assert.Equal("FV-2", _pc.GetTocEntry("Valve2.xml").Tag);
            Assert.Equal(index, File.ReadAllText(Path.Combine(_store, TocConstants.ConfigTocFile)));
            Assert.True(_pc.DoesFileExist(_store, "Pump1.xml"));
            Assert.False(_pc.DoesFileExist(_store, "Gone.xml"));
        }

        [Fact]
        public void DeletingRemovesTheFileAndItsIndexEntry()
        {
            new ConfigToc(_store, false).Add(ConfigTocTests.Entry("Pump1"));
            var path = StoreConfig("Pump1");
            _pc.Init();

            Assert.True(_pc.GetFileManagerHandle().DeleteConfig(path));
            _pc.DeleteTocEntry("Pump1.xml");
            _pc.Init();

            Assert.False(File.Exists(path));
            Assert.Empty(_pc.GetConfigList());
            Assert.Null(new ConfigToc(_store, false).Get("Pump1"));
            Assert.False(_fileManager.DeleteConfig(path));
        }

        [Fact]
        public void StoreFilesAreEncryptedAndDecryptedForTheDeviceCopy()
        {
            const string plain = "<DataSource><Parameter Id=\"1\" Label=\"Gain\" Value=\"2\" /></DataSource>";
            var path = StoreConfig("Pump1", plain);

            Assert.NotEqual(plain, File.ReadAllText(path));
            Assert.Equal(plain, _fileManager.ReadConfig(path));

            _fileManager.FileEncryption.DecryptFile(path);
            Assert.Equal(plain, File.ReadAllText(path));

            var empty = Path.Combine(_store, "Empty.xml");
            File.WriteAllText(empty, string.Empty);
            _fileManager.FileEncryption.EncryptFile(empty);
            Assert.Equal(0, new FileInfo(empty).Length);
            Assert.Equal(string.Empty, _fileManager.ReadConfig(Path.Combine(_store, "Missing.xml")));
        }

        [Fact]
        public void ReadingForPrintTurnsBareAmpersandsIntoAndAndKeepsEntities()
        {
            var path = StoreConfig("Pump1", "<P Label=\"Flow & Temp\" Value=\"a &amp; b &#38; c\" Units=\"m&&s\" />");

            Assert.Equal("<P Label=\"Flow and Temp\" Value=\"a &amp; b &#38; c\" Units=\"mands\" />", _fileManager.ReadConfig(path));
        }

        [Fact]
        public void AnEntryCopiedToThePcIsAddedRenamedOrUpdated()
        {
            StoreConfig("Pump1");
            StoreConfig("Pump1Copy");
            _fileManager.ReadPcFolder(_store);

            _fileManager.UpdateTocForAdd(ConfigTocTests.Entry("Pump1", tag: "old"), null);
            // A rename adds the new name with the metadata already indexed, keeping the old entry.
            _fileManager.UpdateTocForAdd(ConfigTocTests.Entry("Pump1", tag: "new"), "Pump1Copy.xml");
            var toc = new ConfigToc(_store, false);
            Assert.Equal("old", toc.Get("Pump1").Tag);
            Assert.Equal("old", toc.Get("Pump1Copy").Tag);

            // Overwriting replaces the indexed entry in place.
            _fileManager.UpdateTocForAdd(ConfigTocTests.Entry("Pump1", tag: "new"), null);
            toc = new ConfigToc(_store, false);
            Assert.Equal("new", toc.Get("Pump1").Tag);
            Assert.Equal(2, toc.Get().Count);
        }
    }
}
