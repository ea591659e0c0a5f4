using System;
using System.IO;
using System.Text;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Microsoft.Win32;
using Velledex.Dragon.Licensing;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Xunit;

namespace Velledex.Tests.Licensing
{
    /// <summary>
    /// The licence rules through the storage, manager and checkers as the licensing bootstrapper
    /// joins them, each shown by what the checks refuse: no licence, one for another serial number
    /// or application, an expired or not yet started one, an unreadable licence file and an
    /// application id of the wrong form. The keys are made here only to be refused.
    /// </summary>
    public class LicenseCheckingTests : IDisposable
    {
        private const string Serial = "A1B2C3D4E5F6";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LicenseCheckingTests_" + Guid.NewGuid().ToString("N"));
        private readonly LicenseStorage _storage;
        private readonly LicenseManager _manager;

        public LicenseCheckingTests()
        {
            _storage = new LicenseStorage(_folder);
            _manager = new LicenseManager(_storage);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Stores a licence of this serial number that has expired or not yet started.
        /// </summary>
        private void Store(string appId, int startInDays, long durationDays)
        {
            string key = LicenseKey.GenerateKey(new LicenseParts
            {
                SerialNumber = Serial, AppId = appId, StartDate = DateTime.Today.AddDays(startInDays), DurationDays = durationDays
            });
            _manager.AddLicense(LicenseHelper.GetLicense(Encoding.Unicode.GetBytes(key)));
        }

        private LicenseCheckStatus CheckStatus(string appId, string serial = Serial)
        {
            return new LicenseChecking2(LogManager.Logger, _manager).LicenseCheck(new LicenseCheckRequest(serial, appId)).LicenseCheckStatus;
        }

        [Theory]
        [InlineData(-400, 30, LicenseCheckStatus.LicenseIsExpired)]
        [InlineData(10, 365, LicenseCheckStatus.InvalidLicenseStartDate)]
        public void LicenseCheckJudgesTheLicencePeriod(int startInDays, long durationDays, LicenseCheckStatus expected)
        {
            Store("TREX000123", startInDays, durationDays);

            Assert.Equal(expected, CheckStatus("TREX000123"));
        }

        [Fact]
        public void LicenseCheckFindsNoLicenceForAnotherSerialOrApplication()
        {
            Store("TREX000123", -400, 30);

            Assert.Equal(LicenseCheckStatus.LicenseNotFound, CheckStatus("TREX000123", "F6E5D4C3B2A1"));
            Assert.Equal(LicenseCheckStatus.LicenseNotFound, CheckStatus("TREX000124"));
        }

        [Fact]
        public void LicenseCheckReportsAnUnreadableLicenceFile()
        {
            File.WriteAllText(Path.Combine(_folder, Serial + "TREX000123.dat"), "not a key");

            var result = new LicenseChecking2(LogManager.Logger, _manager).LicenseCheck(new LicenseCheckRequest(Serial, "TREX000123"));

            Assert.Equal(LicenseCheckStatus.InvalidLicense, result.LicenseCheckStatus);
            Assert.NotNull(result.License);
        }

        [Fact]
        public void CheckCountsOnlyActiveLicencesOfTheApplication()
        {
            Store("TREXEXPIRE", -400, 30);
            var checking = new LicenseChecking(_manager);

            Assert.False(checking.Check("TREXEXPIRE"));
            Assert.False(checking.Check("TREX9999"));
        }

        [Fact]
        public void CheckRefusesAnApplicationIdOfTheWrongForm()
        {
            Assert.Throws<ArgumentException>(() => new LicenseChecking(_manager).Check("APP0000001"));
        }

        [Fact]
        public void ANewLicenceReplacesTheOldOneOfTheSameApplication()
        {
            Store("TREX000123", -400, 30);
            Store("TREX000123", -100, 30);

            var license = Assert.Single(_manager.GetLicenses());
            Assert.Equal(DateTime.Today.AddDays(-100), license.StartDate);
            Assert.Single(_manager.GetAllExpiredLicenses());
        }

        [Fact]
        public void LicenceFileIsCopiedIntoTheStorage()
        {
            string incoming = Path.Combine(_folder, "incoming");
            Directory.CreateDirectory(incoming);
            string file = Path.Combine(incoming, Serial + "TREX000123.dat");
            File.WriteAllText(file, LicenseKey.GenerateKey(new LicenseParts
            {
                SerialNumber = Serial, AppId = "TREX000123", StartDate = DateTime.Today.AddDays(-400), DurationDays = 30
            }));

            _manager.AddLicenseFile(file);

            // Found and read from the storage: refused as expired, not as missing.
            Assert.Equal(LicenseCheckStatus.LicenseIsExpired, CheckStatus("TREX000123"));
        }

        [Fact]
        public void BootstrapperChecksTheStorageNamedInTheLicensingSettings()
        {
            Store("TREX000123", -400, 30);
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, true))
            {
                bool sectionExisted = Array.IndexOf(settings.GetSections(), Constants.LicenseServiceId) >= 0;
                string before = settings.ReadValue<string>(Constants.LicenseServiceId, Constants.LicenseStorageRegistryKeyName, string.Empty);
                settings.WriteValue(Constants.LicenseServiceId, Constants.LicenseStorageRegistryKeyName, SettingsValueKind.String, _folder);
                try
                {
                    Assert.False(Bootstrapper.Build().Check("TREX000123"));
                    Assert.Equal(LicenseCheckStatus.LicenseIsExpired, Bootstrapper2.Build().LicenseCheck(new LicenseCheckRequest(Serial, "TREX000123")).LicenseCheckStatus);
                }
                finally
                {
                    if (!sectionExisted)
                    {
                        Registry.LocalMachine.OpenSubKey(RegistrySettings.RootPath.Substring(@"HKEY_LOCAL_MACHINE\".Length), true)
                            .DeleteSubKeyTree(Constants.LicenseServiceId);
                    }
                    else if (before.Length == 0)
                    {
                        settings.DeleteValue(Constants.LicenseServiceId, Constants.LicenseStorageRegistryKeyName);
                    }
                    else
                    {
                        settings.WriteValue(Constants.LicenseServiceId, Constants.LicenseStorageRegistryKeyName, SettingsValueKind.String, before);
                    }
                }
            }
        }
    }
}
