/*
 * Stores and reports whether the device is registered. Setting writes or deletes a flag file at a
 * path resolved against the current working directory. Reading does not look at that file; it asks
 * the injected ILicenseChecking to check the "ACTIVATION" feature.
 */
using System;
using System.IO;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Utility;

namespace Velledex.Dragon.Licensing
    {
    public class DeviceActivation : IDeviceActivation
        {
        #region Constants

        private const string RegistrationFlagFile = @"NANDData\RegistrationFlag.txt";

        #endregion Constants

        #region Private Readonly Fields

        // Device reads license case  : use this ILicenseChecking
        private readonly ILicenseChecking _licenseChecking;

        #endregion Private Readonly Fields

        #region Constructor

        public DeviceActivation(ILicenseChecking licenseChecking)
            {
            if (licenseChecking == null)
                throw new ArgumentNullException("licenseChecking");

            _licenseChecking = licenseChecking;
            }

        #endregion Constructor

        public void SetRegistrationFlag(bool value)
            {
            // True writes a marker text through the string extension WriteAllText. False deletes
            // the file: File.Delete does not throw when the file is absent, but a missing NANDData
            // directory raises DirectoryNotFoundException.
            if (value == true)
                RegistrationFlagFile.WriteAllText("REGISTERED");
            else
                File.Delete(RegistrationFlagFile);
            }

        public bool GetRegistrationFlag()
            {
            // Uses the same "ACTIVATION" feature name that DeviceActivationChecking puts into its
            // LicenseCheckRequest.
            return _licenseChecking.Check("ACTIVATION");
            }
        }
    }
