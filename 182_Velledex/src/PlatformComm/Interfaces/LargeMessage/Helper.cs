using System;
using System.IO;
using Velledex.Dragon;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.PlatformComm.Interfaces.LargeMessage
{
    public class Helper
    {
        /// <summary>
        /// Get the setting from the registry
        /// </summary>
        /// <param name="keyword">Registry keyword </param>
        public static string GetRegistrySetting(string keyword)
        {
            string regValue;
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, false))
            {
                // The value is read from the subkey named by ServiceId, not from the root path
                // itself.
                regValue = settings.ReadValue<string>(Constants.ServiceId, keyword);
            }
            // Environment variables in the stored path are expanded, so the registry may hold
            // values like %TEMP%-style references.
            return regValue.ExpandEnvironmentVariables();
        }

        /// <summary>
        /// Method to get path location of Trex large message transfers
        /// </summary>
        /// <returns>Large Message Trex Transfers Location</returns>
        public static string TrexLargeMessageTransfersLocation()
        {
            return GetRegistrySetting(Constants.TrexLargeMessageTransferLocationRegistryKeyName);
        }

        /// <summary>
        /// Method to get path location of PC large message transfers
        /// </summary>
        /// <returns>Large Message PC Transfers Location</returns>
        public static string PcLargeMessageTransfersLocation()
        {
            return GetRegistrySetting(Constants.PcLargeMessageTransferLocationRegistryKeyName);
        }

        /// <summary>
        /// Method to get path location of large message transfers
        /// </summary>
        /// <returns>Large Message Transfers Location</returns>
        public static string LargeMessageTransfersLocation(PlatformType platformType)
        {
            // Only the thin client type uses the Trex location; every other platform type,
            // including unknown ones, gets the PC location.
            if (platformType == PlatformType.Sap35eThinClient)
            {
                return TrexLargeMessageTransfersLocation();
            }
            else
            {
                return PcLargeMessageTransfersLocation();
            }
        }

        /// <summary>
        /// Method to get path location of large message transfers on local platform
        /// </summary>
        /// <returns>Local Large Message Transfers Location</returns>
        public static string LocalLargeMessageTransfersLocation()
        {
            // The local type comes from the OS check in GetLocalPlatformInfo, not from the
            // registry.
            return LargeMessageTransfersLocation(GetLocalPlatformInfo().PlatformType);
        }

        /// <summary>
        /// Method to get local plaform info
        /// </summary>
        /// <returns>Local Platform Info</returns>
        public static PlatformInfo GetLocalPlatformInfo()
        {
            // Running on Windows CE is taken to mean the local device is a thin client; any other
            // OS is treated as a PC.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return new PlatformInfo
                {
                    Name = PlatformManager.LocalPlatformName,
                    PlatformType = PlatformType.Sap35eThinClient
                };
            }
            else
            {
                return new PlatformInfo
                {
                    Name = PlatformManager.LocalPlatformName,
                    PlatformType = PlatformType.DragonOnRws
                };
            }
        }

        /// <summary>
        /// Method to get Remote Platform Info
        /// </summary>
        /// <returns>Remote Platform Info</returns>
        public static PlatformInfo GetRemotePlatformInfo(IConnectedPlatforms connectedPlatforms, string platformId)
        {
            // NOTE: GetConnectedPlatforms() call will return a PlatformEx collection, with the platform type, if the platform connection is available (via a Ping).
            List<PlatformEx> activePlatforms = new List<PlatformEx>(connectedPlatforms.GetConnectedPlatforms().Where(p => p.AvailableConnectionTypes.Any()).Cast<PlatformEx>());

            // First check to see if this platform is in our connected platform list (that also has an available connection type - meaning it is alive).
            foreach (Velledex.PlatformComm.Interfaces.Enrollment.PlatformEx item in activePlatforms)
            {
                // Match is exact and case-sensitive, unlike the prefix checks below which
                // upper-case the id.
                if (item.Id.Id == platformId)
                {
                    Trace.WriteLine(string.Format("GetRemotePlatformInfo(): remote platform is in connected list, {0}, type {1}", platformId, item.PlatformType));
                    return new PlatformInfo
                    {
                        Name = platformId,
                        PlatformType = item.PlatformType
                    };
                }
            }

            // Note: The next few If statements are needed for Pull Largemessages when the source platform
            //       is on the network but there is no "live" ploatform connection (and therefore did not get
            //       a PlatformEx that includes the platform type).
            if (platformId.ToUpper().StartsWith("TREX") && (platformId.Length == 12))
            {
                Trace.WriteLine(string.Format("GetRemotePlatformInfo(): we have a id that begins with 'TREX' and length is 12- {0}, assuming Trex type.", platformId));
                return new PlatformInfo
                {
                    Name = platformId,
                    PlatformType = PlatformType.Sap35eThinClient
                };
            }

            // The second and third check on the Platform ID assume that platform id's that start with
            // these values and have a string length that is 12 characters are really C200 thin clients.
            if (platformId.ToUpper().StartsWith("2101") && (platformId.Length == 12))
            {
                Trace.WriteLine(string.Format("GetRemotePlatformInfo(): we have a id that begins with '2101' and length is 12- {0}, assuming Trex type.", platformId));
                return new PlatformInfo
                {
                    Name = platformId,
                    PlatformType = PlatformType.Sap35eThinClient
                };
            }

            try
            {
                // Parse throws for non-numeric, empty or out-of-range ids; the catch swallows that
                // so such ids end up as PC.
                UInt64.Parse(platformId);
                // A 12-digit number always fits in UInt64, so only the length decides here once
                // parsing succeeds.
                if (platformId.Length == 12)
                {
                    Trace.WriteLine(string.Format("GetRemotePlatformInfo(): we have a all numeric platform id and length is 12- {0}, assuming Trex type.", platformId));
                    return new PlatformInfo
                    {
                        Name = platformId,
                        PlatformType = PlatformType.Sap35eThinClient
                    };
                }
            }
            catch (System.Exception)
            {
                // Do nothing, we just want to make sure this is a number with our .Parse() and that we can assume it is Trex.
            }

            // Any id not matched above, including an empty one, is assumed to be a PC.
            Trace.WriteLine(string.Format("GetRemotePlatformInfo(): unable to determine remote platform type {0}, assuming PC type.", platformId));
            return new PlatformInfo
                {
                    Name = platformId,
                    PlatformType = PlatformType.DragonOnRws
                };
        }

        /// <summary>
        /// Verifies that the path to the local large message transfers location exists.
        /// </summary>
        public static void VerifyLocalLargeMessageTransferLocationExists()
        {
            // The location is read from the registry twice; CreateDirectory creates missing parent
            // folders too.
            if (!Directory.Exists(LocalLargeMessageTransfersLocation()))
            {
                Directory.CreateDirectory(LocalLargeMessageTransfersLocation());
            }
        }
    }
}
