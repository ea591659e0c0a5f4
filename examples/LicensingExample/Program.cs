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
    /// Points the licence storage setting at a folder of licence files the checks refuse (expired,
    /// another serial number's, unreadable) and asks the checkers that the
    /// licensing bootstrapper builds (as the TOA bootstrapper gets them) about each application and
    /// about the device's activation.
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
            ILicenseChecking licenseChecking = Bootstrapper.Build();
            ILicenseChecking2 licenseChecking2 = Bootstrapper2.Build();
            IDeviceActivationStatus activation = new DeviceActivation(licenseChecking);
            IDeviceActivationChecking activationChecking = new DeviceActivationChecking(LogManager.Logger, licenseChecking2);

            Console.WriteLine("No licence file: TREX000123 {0}, LicenseChecking2 {1}; DeviceActivation registered: {2}, DeviceActivationChecking: {3}",
                licenseChecking.Check("TREX000123") ? "valid" : "not valid",
                licenseChecking2.LicenseCheck(new LicenseCheckRequest(Serial, "TREX000123")).LicenseCheckStatus,
                activation.GetRegistrationFlag(),
                activationChecking.ActivationCheck(new ActivationCheckRequest(Serial)).ActivationCheckStatus);

            // Keys made here only to be refused (all expired, one of them another serial number's),
            // and a file that holds no key.
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, Serial, "TREXEXPIRE", DateTime.Today.AddDays(-400), 30));
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, OtherSerial, "TREX000123", DateTime.Today.AddDays(-400), 30));
            licenseWriter.AddLicenseFile(WriteKeyFile(incoming, Serial, Constants.ActivationAppId, DateTime.Today.AddDays(-40), 30));
            string brokenFile = Path.Combine(incoming, Serial + "TREXBROKEN.dat");
            File.WriteAllText(brokenFile, "not a key");
            licenseWriter.AddLicenseFile(brokenFile);

            foreach (var appId in new[] { "TREX000123", "TREXEXPIRE", "TREXBROKEN" })
            {
                Console.WriteLine("LicenseChecking2 for {0} {1}: {2}", Serial, appId,
                    licenseChecking2.LicenseCheck(new LicenseCheckRequest(Serial, appId)).LicenseCheckStatus);
            }
            Console.WriteLine("LicenseChecking TREXEXPIRE: {0}", licenseChecking.Check("TREXEXPIRE") ? "valid" : "not valid");
            try
            {
                licenseChecking.Check("APP0000001");
            }
            catch (ArgumentException)
            {
                Console.WriteLine("LicenseChecking APP0000001: refused, not an application id of the TREX form");
            }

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
