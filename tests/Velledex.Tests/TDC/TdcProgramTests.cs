using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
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
        /// public key. Without the program's private key (not here) the record cannot be read, and
        /// a record that cannot be read counts as not accepted.
        /// </summary>
        [Fact]
        public void AcceptingTheEulaStoresARecordOnlyTheProgramsPrivateKeyReads()
        {
            string publicKey = (string)ProgramType.GetField("PUBLIC_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            EulaForm eula = new EulaForm(new Version(1, 2, 3), "TREX Data Collector", publicKey, m_Logger);
            eula.Shown += (sender, e) => eula.AcceptButton.PerformClick();

            Assert.Equal(DialogResult.Yes, eula.ShowDialog());

            string record = (string)m_Key.GetValue("EA");
            Assert.Equal(128, Convert.FromBase64String(record).Length);
            RSACryptoServiceProvider programsPublicKey = new RSACryptoServiceProvider();
            programsPublicKey.FromXmlString(publicKey);
            Assert.Null(Call(HelperType, "Decrypt", programsPublicKey, record));
        }

        [Theory]
        [InlineData("2026-03-14T10:20:30.0000000+01:00")]
        [InlineData("yesterdayUoperator")]
        [InlineData("2026-03-14T10:20:30.0000000ZUop\0erator")]
        public void EulaRecordsWithoutDateUserFormAreRefused(string record)
        {
            Assert.False((bool)Call(ProgramType, "VerifyEA", record));
        }

        [Fact]
        public void OutputGoesNextToTheExecutableOnlyWhenItsDriveHasRoom()
        {
            string exeFolder = Path.GetDirectoryName(Tdc.Location);
            bool room = new DriveInfo(Path.GetPathRoot(exeFolder)).AvailableFreeSpace >= 8 * Math.Pow(1024, 3);

            object output = Call(HelperType, "GetZipOutputDirectory");

            if (room) Assert.Equal(exeFolder, output);
            else Assert.NotEqual(exeFolder, output);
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
    }
}
