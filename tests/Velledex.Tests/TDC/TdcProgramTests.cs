using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using TDC;
using TDC.Common;
using Xunit;

namespace Velledex.Tests.TDC
{
    /// <summary>
    /// The rules TREX Data Collector (232) starts on: the version check against the TDC registry
    /// key, the EULA acceptance record, and the choice of the output folder. Program and Helper
    /// are internal to TDC.exe and their rules private, so they are reached by reflection.
    /// </summary>
    public class TdcProgramTests : IDisposable
    {
        private static readonly Assembly Tdc = typeof(MainForm).Assembly;
        private static readonly Type ProgramType = Tdc.GetType("TDC.Program");
        private static readonly Type HelperType = Tdc.GetType("TDC.Common.Helper");

        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "tdc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string m_KeyPath = @"Software\VelledexTests-TDC-" + Guid.NewGuid().ToString("N");
        private readonly LogManager m_Logger;
        private readonly RegistryKey m_Key;

        public TdcProgramTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Logger = new LogManager(m_Folder, false);
            m_Key = Registry.CurrentUser.CreateSubKey(m_KeyPath);
            Set("m_Logger", m_Logger);
            Set("m_TDCKey", m_Key);
            Set("ExecutingFolder", m_Folder);
        }

        public void Dispose()
        {
            m_Logger.Close();
            m_Key.Close();
            Registry.CurrentUser.DeleteSubKeyTree(m_KeyPath, false);
            Directory.Delete(m_Folder, true);
        }

        private static void Set(string field, object value) =>
            ProgramType.GetField(field, BindingFlags.Public | BindingFlags.Static).SetValue(null, value);

        private static object Call(Type type, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, args);

        [Fact]
        public void VersionsCompareByMajorMinorAndBuildOnly()
        {
            Assert.Equal(0, Call(ProgramType, "CompareVersion", new Version(1, 2, 3, 9), new Version(1, 2, 3, 0)));
            Assert.Equal(1, Call(ProgramType, "CompareVersion", new Version(2, 0, 0), new Version(1, 9, 9)));
            Assert.Equal(-1, Call(ProgramType, "CompareVersion", new Version(1, 2, 9), new Version(1, 3, 0)));
            Assert.Equal(1, Call(ProgramType, "CompareVersion", new Version(1, 2, 4), new Version(1, 2, 3)));
            Assert.Equal(-1, Call(ProgramType, "CompareVersion", new Version(1, 2, 3), new Version(1, 2, 4)));
        }

        [Fact]
        public void OlderExecutableIsRefusedAndNewerOneAsksForTheEulaAgain()
        {
            Set("m_Version", new Version(1, 2, 0, 0));
            m_Key.SetValue("Version", "1.3.0.0");
            Assert.False((bool)Call(ProgramType, "VerifyVersion"));

            m_Key.SetValue("Version", "1.1.0.0");
            m_Key.SetValue("EA", "accepted before");
            Assert.True((bool)Call(ProgramType, "VerifyVersion"));
            Assert.Equal("1.2.0.0", m_Key.GetValue("Version"));
            Assert.Null(m_Key.GetValue("EA"));
        }

        /// <summary>
        /// Accepting stores the record encrypted with the key Main hands the form, the program's
        /// 1024-bit public key: one 128-byte RSA block, which only the program's private key (not
        /// here) reads.
        /// </summary>
        [Fact]
        public void AcceptingTheEulaStoresARecordEncryptedWithTheProgramsKey()
        {
            string publicKey = (string)ProgramType.GetField("PUBLIC_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            EulaForm eula = new EulaForm(new Version(1, 2, 3), "TREX Data Collector", publicKey, m_Logger);
            eula.Shown += (sender, e) => eula.AcceptButton.PerformClick();

            Assert.Equal(DialogResult.Yes, eula.ShowDialog());

            string record = (string)m_Key.GetValue("EA");
            Assert.Equal(128, Convert.FromBase64String(record).Length);
        }

        [Theory]
        [InlineData("2026-03-14T10:20:30.0000000+01:00")]
        [InlineData("yesterdayUoperator")]
        [InlineData("2026-03-14T10:20:30.0000000ZUop\0erator")]
        public void EulaRecordsWithoutDateUserFormAreRefused(string record)
        {
            Assert.False((bool)Call(ProgramType, "VerifyEA", record));
        }

        /// <summary>
        /// The build's drive has the 8 GB TDC asks for, so the output goes next to the executable.
        /// </summary>
        [Fact]
        public void OutputGoesNextToTheExecutableWhenItsDriveHasRoom()
        {
            Assert.Equal(Path.GetDirectoryName(Tdc.Location), Call(HelperType, "GetZipOutputDirectory"));
        }

        [Fact]
        public void OutputFoldersAreMadeAnewEachRun()
        {
            string first = (string)Call(ProgramType, "CreateOutputFolders", m_Folder);
            File.WriteAllText(Path.Combine(first, "old.txt"), "previous run");

            string second = (string)Call(ProgramType, "CreateOutputFolders", m_Folder);

            Assert.Equal(Path.Combine(m_Folder, "TDC_Output", "TDC", "O", "0"), second);
            Assert.Empty(Directory.GetFileSystemEntries(second));
        }

        /// <summary>
        /// The TREX step MainForm starts: one worker per model asks the device link and copies
        /// each attached device's files, subfolders kept, under &lt;output&gt;\&lt;model&gt;\&lt;serial
        /// number&gt;; a model with none attached is logged. The link's stand-in reads the folder
        /// of devices from TDC's own config, so the workers run in a domain that has it.
        /// </summary>
        [Fact]
        public void TrexWorkersCopyEachAttachedDevicesFilesUnderItsModelAndSerialNumber()
        {
            string devices = Path.Combine(m_Folder, "devices");
            Directory.CreateDirectory(Path.Combine(devices, "TREX3_1001", "Logs"));
            Directory.CreateDirectory(Path.Combine(devices, "TREX3_1002"));
            File.WriteAllText(Path.Combine(devices, "TREX3_1001", "Logs", "event.log"), "unit 1001 events");
            File.WriteAllText(Path.Combine(devices, "TREX3_1002", "data.db"), "unit 1002 data");
            string output = Path.Combine(m_Folder, "out");
            Directory.CreateDirectory(output);
            string config = Path.Combine(m_Folder, "TDC.exe.config");
            XDocument tdcConfig = XDocument.Load(Tdc.Location + ".config");
            tdcConfig.Descendants("add").Single(a => (string)a.Attribute("key") == "TrexDeviceFolder").SetAttributeValue("value", devices);
            tdcConfig.Save(config);

            AppDomain domain = AppDomain.CreateDomain("TDC", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.SetData("output", output);
                domain.DoCallBack(CollectTrexData);
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            Assert.Equal("unit 1001 events", File.ReadAllText(Path.Combine(output, "TREX3", "1001", "Logs", "event.log")));
            Assert.Equal("unit 1002 data", File.ReadAllText(Path.Combine(output, "TREX3", "1002", "data.db")));
            Assert.Contains("No TREX4 device is attached.", File.ReadAllText(Path.Combine(output, "TDC.log")));
        }

        private static void CollectTrexData()
        {
            string output = (string)AppDomain.CurrentDomain.GetData("output");
            LogManager log = new LogManager(output, false);
            Set("m_Version", new Version(1, 2, 3));
            using (MainForm form = new MainForm(output, log))
            {
                object manager = Activator.CreateInstance(Tdc.GetType("TDC.TREX.TrexDeviceManager"), form, log, output);
                manager.GetType().GetMethod("InitializeThreads").Invoke(manager, null);
                // The workers report back on this thread, as on the form's, so it pumps messages.
                PlatformComm.MessageTransferTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    return !(bool)manager.GetType().GetProperty("BGRunning").GetValue(manager);
                });
            }
            log.Close();
        }
    }
}
