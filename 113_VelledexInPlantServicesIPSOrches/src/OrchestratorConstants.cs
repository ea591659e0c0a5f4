/*
 * Holds process-wide settings and name strings for the orchestrator layer, grouped into five
 * nested static classes. Timeout and Repositories read their values from settings stores once,
 * when each class is initialized. Host takes the value returned by Names.GetFQDN at that same
 * point. None of them rereads later, so a changed setting is only seen in a new process.
 * Orchestrator and WorkItem hold compile-time string constants whose values equal their field
 * names, and the nested classes share no state, so a failing read in one leaves the others usable.
 */
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Helpers;
using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Common
{
    /// <summary>
    /// Constants Repo
    /// </summary>
    public static class OrchestratorConstants
    {

        #region OrchestratorTimeout

        /// <summary>
        /// Timeout for each Orchestrator
        /// </summary>
        public static class Timeout
        {
            /// <summary>
            /// Static field initializers run in declaration order, so this reader must stay above
            /// InstallBaseRequestTimeout. If it were moved below, the timeout initializer would
            /// call GetValue on a null reference. The reader is created once and kept for the life
            /// of the class.
            /// </summary>
            private static readonly ISettings _settings = new AppConfigSettings(Configuration.Application);


            /// <summary>
            /// Convert.ToInt32 limits the value to the int range; a larger setting
            /// throws OverflowException, a missing key gives 0, and any failure here surfaces as a
            /// TypeInitializationException on first use of Timeout.
            /// </summary>
            public static int InstallBaseRequestTimeout = Convert.ToInt32(_settings.GetValue("InstallBaseRequestTimeout"));

        }
        #endregion

        #region

        /// <summary>
        /// Common Repositories
        /// </summary>
        public static class Repositories
        {
            /// <summary>
            /// Reads from Configuration.User, a different scope from the Application scope that
            /// Timeout uses. With no static constructor, C# may run these initializers at any point
            /// before the first access to a field of Repositories, not strictly at it.
            /// </summary>
            private static readonly ISettings Settings = new AppConfigSettings(Configuration.User);
            /// <summary>
            /// Only UpgradeServiceIncomingContent is read through this reader. Both readers must
            /// stay above the path fields for the same declaration-order reason as in Timeout.
            /// </summary>
            private static readonly ISettings RegSettings = new UpgradeRegistrySettings();

            /// <summary>
            /// An exception from any one of these GetValue calls fails the whole Repositories type
            /// initializer. After that, every later access to any of its fields throws
            /// TypeInitializationException, not only the field whose key failed.
            /// </summary>
            public static string DordanorContent = Settings.GetValue("DordanorLocalContentRepository");

            public static string IpsContent = Settings.GetValue("IpsContentRepository");

            /// <summary>
            /// These path fields are public and not readonly, so an assignment anywhere changes the
            /// value for every reader in the process.
            /// </summary>
            public static string IpsRegistrationFile = Settings.GetValue("IpsRegistrationFileRepository");

            /// <summary>
            /// Unlike the keys above, this lookup passes a pair to the registry-backed reader: a
            /// fixed identifier string and the value name IncomingFolder. Changing either string
            /// points the lookup at a different entry.
            /// </summary>
            public static string UpgradeServiceIncomingContent = RegSettings.GetValue(new KeyValuePair<string, string>("8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", "IncomingFolder"));

        }
        #endregion

        /// <summary>
        /// Class for host related constants
        /// </summary>
        public static class Host
        {
            /// <summary>
            /// Name of the Host
            /// </summary>
            public static string Name = Names.GetFQDN();
        }

        /// <summary>
        /// Class for ospecific orchestrator constants
        /// </summary>
        public static class Orchestrator
        {
            //Activate Platform
            public const string ActivatePlatformOrchestratorSpecifier = "ActivatePlatformOrchestratorSpecifier";
            /// <summary>
            /// Every specifier in this class has a value identical to its field name. Being const,
            /// each value is copied into the assemblies that use it when they compile, so a changed
            /// value is only seen by callers after they are rebuilt.
            /// </summary>
            public const string ActivatePlatformOfflineOrchestratorSpecifier = "ActivatePlatformOfflineOrchestratorSpecifier";

            //Check Updates for PlatformComponents
            public const string CheckPcComponentUpdateOrchestratorSpecifier = "CheckPcComponentUpdateOrchestratorSpecifier";

            //Check Updates for Platform Only
            public const string CheckPlatformUpdateOrchestratorSpecifier = "CheckPlatformUpdateOrchestratorSpecifier";

            //Check Updates Per Platform Id
            public const string CheckUpdatePerPlatformIdOrchestratorSpecifier = "CheckUpdatePerPlatformIdOrchestratorSpecifier";

            //Check Updates for Multiple Platform
            public const string CheckPlatformsUpdateOrchestratorSpecifier = "CheckPlatformsUpdateOrchestratorSpecifier";

            //DownloadPcComponent
            public const string DoPcComponentDownloadOrchestratorSpecifier = "DoPcComponentDownloadOrchestratorSpecifier";

            //TransformPcComponent
            public const string DoPcComponentTransformOrchestratorSpecifier = "DoPcComponentTransformOrchestratorSpecifier";

            //InstallPcComponent
            public const string DoPcComponentInstallationOrchestratorSpecifier = "DoPcComponentInstallationOrchestratorSpecifier";

            //InstallPlatform
            public const string DoPlatformInstallationOrchestratorSpecifier = "DoPlatformInstallationOrchestratorSpecifier";

            //UninstallPlatform
            public const string DoPlatformUninstallationOrchestratorSpecifier = "DoPlatformUninstallationOrchestratorSpecifier";

            //Transfer Content to Server
            public const string DoTransferContentOrchestratorSpecifier = "DoTransferContentOrchestratorSpecifier";

            //Register Platform
            public const string DoPlatformRegistrationOrchestratorSpecifier = "DoPlatformRegistrationOrchestratorSpecifier";

            //Get Platform and its Content Info
            public const string GetPlatformAndContentInfoOrchestratorSpecifier = "GetPlatformAndContentInfoOrchestratorSpecifier";

            //Get PLatform Info
            public const string GetPlatformInfoOrchestratorSpecifier = "GetPlatformInfoOrchestratorSpecifier";

            //Get Platform Update
            public const string GetPlatformUpdateOrchestratorSpecifier = "GetPlatformUpdateOrchestratorSpecifier";

            //Get Platform Multiple Updates
            public const string GetPlatformMultipleUpdateOrchestratorSpecifier = "GetPlatformMultipleUpdateOrchestratorSpecifier";

            //Register Platform
            public const string RegisterPlatformOrchestratorSpecifier = "RegisterPlatformOrchestratorSpecifier";

            //Get Platform Product Picklist
            public const string GetPlatformProductPicklistOrchestratorSpecifier = "GetPlatformProductPicklistOrchestratorSpecifier";

            //Get Local Contents
            public const string ViewLocalContentsOrchestratorSpecifier = "ViewLocalContentsOrchestratorSpecifier";

            //Import Contents
            public const string ImportContentsOrchestratorSpecifier = "ImportContentsOrchestratorSpecifier";

            //Export Contents
            public const string ExportContentsOrchestratorSpecifier = "ExportContentsOrchestratorSpecifier";

            //Export Contents From CMT
            public const string ExportContentsFromCloudOrchestratorSpecifier = "ExportContentsFromCloudOrchestratorSpecifier";

            //Install Platform Part 1
            public const string DoPlatformInstallationPart1OrchestratorSpecifier = "DoPlatformInstallationPart1OrchestratorSpecifier";
            
            //Install Platform Part 2
            public const string RegisterPlatformInstallOrchestratorSpecifier = "RegisterPlatformInstallOrchestratorSpecifier";

            //Uninstall Platform Part 2
            public const string RegisterPlatformUnInstallOrchestratorSpecifier = "RegisterPlatformUnInstallOrchestratorSpecifier";
            
            //CheckPlatformLicense
            public const string CheckContentLicenseOrchestratorSpecifier = "CheckContentLicenseOrchestratorSpecifier";

            //DCdownloadInstall
            public const string DcDownloadAndInstallOrchestratorSpecifier = "DcDownloadAndInstallOrchestratorSpecifier";

            /// <summary>
            /// Connected and cached lookups use two distinct specifier strings, so code that
            /// matches on one of them never matches the other.
            /// </summary>
            public const string GetConnectedPlatformsRfOrchestratorSpecifier = "GetConnectedPlatformsRfOrchestratorSpecifier";

            public const string GetCachedPlatformsRfOrchestratorSpecifier = "GetCachedPlatformsRfOrchestratorSpecifier";
        }

        /// <summary>
        /// Class for specific WorkItem constants
        /// </summary>
        public static class WorkItem
        {
            /// <summary>
            /// As with the specifiers, each work item value equals its field name. All of these end
            /// in WorkItem and all specifiers end in OrchestratorSpecifier, so no string appears in
            /// both classes.
            /// </summary>
            public const string CheckPcComponentUpdatesWorkItem = "CheckPcComponentUpdatesWorkItem";

            public const string CheckUpdatesWorkItem = "CheckUpdatesWorkItem";

            public const string CheckUpdatesPerPlatformIdWorkItem = "CheckUpdatesPerPlatformIdWorkItem";

            public const string DownloadContentWorkItem = "DownloadContentWorkItem";

            /// <summary>
            /// Kept distinct from DownloadContentWorkItem, so the export download and the plain
            /// download can be told apart by value.
            /// </summary>
            public const string DownloadContentForExportWorkItem = "DownloadContentForExportWorkItem";
            
            public const string TransformCmsPackageWorkItem = "TransformCmsPackageWorkItem";

            public const string DownloadMultipleContentsWorkItem = "DownloadMultipleContentsWorkItem";

            public const string ExportContentsWorkItem = "ExportContentsWorkItem";

            public const string GeneratePlatformActivationKeyWorkItem = "GeneratePlatformActivationKeyWorkItem";

            /// <summary>
            /// The offline activation key work item is a separate string from the online one above,
            /// just as ActivatePlatform has online and offline specifiers.
            /// </summary>
            public const string GeneratePlatformActivationKeyOfflineWorkItem = "GeneratePlatformActivationKeyOfflineWorkItem";

            public const string GetPlatformProductPicklistWorkItem = "GetPlatformProductPicklistWorkItem";

            public const string GetPlatformRegistrationFileWorkItem = "GetPlatformRegistrationFileWorkItem";

            public const string GetConnectedPlatformsRfWorkItem = "GetConnectedPlatformsRfWorkItem";

            public const string GetDisconnectedPlatformsRfWorkItem = "GetDisconnectedPlatformsRfWorkItem";

            public const string ImportContentsWorkItem = "ImportContentsWorkItem";

            public const string NotifyPlatformToInstallContentWorkItem = "NotifyPlatformToInstallContentWorkItem";

            public const string NotifyPlatformToUninstallContentWorkItem = "NotifyPlatformToUninstallContentWorkItem";

            /// <summary>
            /// Single and multiple content install notifications are separate names, as are install
            /// and uninstall.
            /// </summary>
            public const string NotifyPlatformToInstallMultipleContentsWorkItem = "NotifyPlatformToInstallMultipleContentsWorkItem";

            public const string PreSubmitPlatformRegistrationFileWorkItem = "PreSubmitPlatformRegistrationFileWorkItem";

            public const string ProcessPlatformListWorkItem = "ProcessPlatformListWorkItem";

            public const string RetrievePlatformsSwappablesWorkItem = "RetrievePlatformsSwappablesWorkItem";

            public const string SubmitPlatformRegistrationFileWorkItem = "SubmitPlatformRegistrationFileWorkItem";

            public const string SubmitInstallStatusWorkItem = "SubmitInstallStatusWorkItem";

            /// <summary>
            /// Install and uninstall status submissions use separate names, just as install and
            /// uninstall registration have separate specifiers.
            /// </summary>
            public const string SubmitUninstallStatusWorkItem = "SubmitUninstallStatusWorkItem";

            public const string TransferContentWorkItem = "TransferContentWorkItem";
            
            public const string TransferPcContentWorkItem = "TransferPcContentWorkItem";

            public const string ViewLocalContentsWorkItem = "ViewLocalContentsWorkItem";

            public const string ViewPlatformLocalContentsWorkItem = "ViewPlatformLocalContentsWorkItem";
            //CheckLicense
            public const string CheckContentLicenseWorkItem = "CheckContentLicenseWorkItem";

            /// <summary>
            /// Together with the Connected and Disconnected names above, this completes three Rf
            /// work item names. Orchestrator has specifiers only for the Connected and Cached ones.
            /// </summary>
            public const string GetCachedPlatformsRfWorkItem = "GetCachedPlatformsRfWorkItem";
        }
    }
}
