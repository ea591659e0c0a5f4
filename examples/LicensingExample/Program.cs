using System;
using System.IO;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Velledex.Dragon.Licensing;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;

namespace LicensingExample
{
    /// <summary>
    /// Stores licence files for one serial number, points the licence storage setting at them and
    /// asks the checkers that the licensing bootstrapper builds (as the TOA bootstrapper gets
    /// them) whether each application is licensed and whether the device is activated.
    /// </summary>
    public static class Program
    {
        private const string Serial = "A1B2C3D4E5F6";
        private const string OtherSerial = "F6E5D4C3B2A1";

        public static int Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "LicensingExample");
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
            string storage = Path.Combine(root, "Licenses");
            string incoming = Path.Combine(root, "Incoming");
            Directory.CreateDirectory(incoming);

            // The bootstrapper reads the storage folder from the licensing service's settings.
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, true))
            {
                settings.WriteValue(Constants.LicenseServiceId, Constants.LicenseStorageRegistryKeyName, SettingsValueKind.String, storage);
            }

            ILicenseWriter licenseWriter = new LicenseManager(new LicenseStorage(storage));
            // Keys made here with the licence key generator for this example's own serial and dates.
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, Serial, "TREX000123", DateTime.Today.AddDays(-10), 365));
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, Serial, "TREXEXPIRE", DateTime.Today.AddDays(-400), 30));
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, Serial, "TREXFUTURE", DateTime.Today.AddDays(30), 365));
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, Serial, Constants.ActivationAppId, DateTime.Today.AddDays(-1), Constants.NoLimitDuration));

            ILicenseChecking licenseChecking = Bootstrapper.Build();
            ILicenseChecking2 licenseChecking2 = Bootstrapper2.Build();

            foreach (var appId in new[] { "TREX000123", "TREXEXPIRE", "TREXFUTURE", "TREX999999" })
            {
                Console.WriteLine("{0}: LicenseChecking {1}, LicenseChecking2 for {2}: {3}, for {4}: {5}", appId,
                    licenseChecking.Check(appId) ? "valid" : "not valid",
                    Serial, licenseChecking2.LicenseCheck(new LicenseCheckRequest(Serial, appId)).LicenseCheckStatus,
                    OtherSerial, licenseChecking2.LicenseCheck(new LicenseCheckRequest(OtherSerial, appId)).LicenseCheckStatus);
            }

            IDeviceActivationStatus activation = new DeviceActivation(licenseChecking);
            IDeviceActivationChecking activationChecking = new DeviceActivationChecking(LogManager.Logger, licenseChecking2);
            Console.WriteLine("DeviceActivation registered: {0}", activation.GetRegistrationFlag());
            foreach (var serial in new[] { Serial, OtherSerial })
            {
                Console.WriteLine("DeviceActivationChecking for {0}: {1}", serial,
                    activationChecking.ActivationCheck(new ActivationCheckRequest(serial)).ActivationCheckStatus);
            }
            return 0;
        }

        /// <summary>
        /// Writes a licence file as it arrives on the device: named serial number plus application
        /// id, holding the key.
        /// </summary>
        private static string WriteKeyFile(string folder, string serial, string appId, DateTime start, long days)
        {
            string key = LicenseKey.GenerateKey(new LicenseParts { SerialNumber = serial, AppId = appId, StartDate = start, DurationDays = days });
            string fileName = Path.Combine(folder, serial + appId + ".dat");
            File.WriteAllText(fileName, key);
            return fileName;
        }
    }
}
