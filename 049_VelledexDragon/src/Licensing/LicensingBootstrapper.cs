/*
 * Builds a license checker by reading the license storage location from registry settings and
 * wrapping it in LicenseStorage, then LicenseManager, then a checking object. The two builders are
 * nearly identical: one returns ILicenseChecking, the other returns ILicenseChecking2 and also
 * passes the shared logger. Both read the same key and value, and both log and rethrow a failed
 * read.
 */
using System;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.Dragon.Licensing
{
    public static class Bootstrapper
    {
        public static ILicenseChecking Build()
        {
            ILicenseChecking ret = null;
            string licenseStorage = "";
            RegistrySettings settings = new RegistrySettings(RegistrySettings.RootPath, false);
            try
            {
                // If this throws, the error is logged and rethrown, but the finally block still
                // builds the chain with the empty default before the exception leaves. That object
                // is dropped, and callers see only the exception.
                licenseStorage = settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", "LicenseStorage");
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error(
                    "Exception caught in license bootstrapper, registry setting not found, attempting to recover and write default- {0}", ex.Message);
                throw;
            }
            finally
            {
                // This runs on success and on failure; ret is returned only when no exception
                // escaped.
                var storage = new LicenseStorage(licenseStorage);
                var reader = new LicenseManager(storage);
                ret = new LicenseChecking(reader);
            }

            return ret;
        }
    }

    public static class Bootstrapper2
    {
        public static ILicenseChecking2 Build()
        {
            ILicenseChecking2 ret = null;
            string licenseStorage = "";
            RegistrySettings settings = new RegistrySettings(RegistrySettings.RootPath, false);
            try
            {
                licenseStorage = settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", "LicenseStorage");
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error(
                    "Exception caught in license bootstrapper, registry setting not found, attempting to recover and write default- {0}", ex.Message);
                throw;
            }
            finally
            {
                var storage = new LicenseStorage(licenseStorage);
                var reader = new LicenseManager(storage);
                // Unlike Bootstrapper, this variant also hands the shared logger to the checker.
                ret = new LicenseChecking2(LogManager.Logger, reader);
            }

            return ret;
        }
    }
}
