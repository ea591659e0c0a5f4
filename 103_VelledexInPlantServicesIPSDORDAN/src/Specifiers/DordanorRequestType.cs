using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides all DORDANOR Client Request Types.
    /// </summary>
    [Serializable]
    public enum DordanorRequestType
    {
        /// <summary>
        /// Invalid request type
        /// </summary>
        InvalidRequestType,

        /// <summary>
        /// Activate Platform request type
        /// </summary>
        ActivatePlatform,

        /// <summary>
        /// Check updates request type
        /// </summary>
        CheckUpdates,

        /// <summary>
        /// Register Components request type
        /// </summary>
        RegisterComponents,

        /// <summary>
        /// Get Default Components List request type
        /// </summary>
        GetDefaultComponentsList,

        /// <summary>
        /// Get Content MetaData request type
        /// </summary>
        GetContentMetaData,

        /// <summary>
        /// Authenicate User Request Type
        /// </summary>
        AuthenticateUser,

        /// <summary>
        /// Activate Platform Offline request type
        /// </summary>
        ActivatePlatformOffline,

        /// <summary>
        /// Check Local Contents request type
        /// </summary>
        CheckLocalContents,

        /// <summary>
        /// Import Contents request type
        /// </summary>
        ImportContents,

        /// <summary>
        /// Get Content request type
        /// </summary>
        GetContent,

        /// <summary>
        /// Update Content Delivery status request type
        /// </summary>
        UpdateContentDeliveryStatus,

        /// <summary>
        /// Export Contents request type
        /// </summary>
        ExportContents,

        /// <summary>
        /// Check Contents For PC request type
        /// </summary>
        CheckContentsForPc,

        /// <summary>
        /// Check Platfrom Entitlement request type
        /// </summary>
        CheckPlatformEntitlement,

        /// <summary>
        /// Check License for content request type
        /// </summary>
        CheckLicenseForContents,

        /// <summary>
        /// Get Contents and Licence request type
        /// </summary>
        GetContentsAndLicense,

        /// <summary>
        /// Sync Content Status request type
        /// </summary>
        SyncronizeContentStatus,

        /// <summary>
        /// Get Contract Details request type
        /// </summary>
        GetContractDetails,

        // The names the callers set and route by stand for the task they ask for:

        /// <summary>Check license for contents (orchestrator's license check)</summary>
        CheckUpdatesRequest = CheckLicenseForContents,

        /// <summary>Deferred content activation: check license for contents</summary>
        DeferredContentActivation = CheckLicenseForContents,

        /// <summary>Check contents for PC (orchestrator's PC component check)</summary>
        ContentsUpdateCheck = CheckContentsForPc,

        /// <summary>Retry: check contents for PC</summary>
        Retry = CheckContentsForPc,

        /// <summary>Reconciliation: check local contents</summary>
        Reconciliation = CheckLocalContents,

        /// <summary>Package update check: check platform entitlement</summary>
        CheckForPackageUpdateAndDownload = CheckPlatformEntitlement,

        /// <summary>Service contract inquiry: get contract details</summary>
        ServiceContractInquiry = GetContractDetails,

        /// <summary>Get service contract: get contract details</summary>
        GetServiceContract = GetContractDetails,

        /// <summary>Package: import contents</summary>
        Package = ImportContents,

        /// <summary>Test: export contents</summary>
        Test = ExportContents,

        /// <summary>Get asset request: export contents</summary>
        GetAssetRequest = ExportContents,

        /// <summary>Deferred content download and activation: get contents and license</summary>
        DeferredContentDownloadandActivation = GetContentsAndLicense,

        /// <summary>Get content request: get content</summary>
        GetContentRequest = GetContent,

        /// <summary>Trex synchronization: synchronize content status</summary>
        TrexSynchronization = SyncronizeContentStatus,

        /// <summary>Content delivery status: update content delivery status</summary>
        ContentDeliveryStatus = UpdateContentDeliveryStatus,

        /// <summary>To be activated: activate platform offline</summary>
        ToBeActivated = ActivatePlatformOffline,

        /// <summary>Activate platform request: activate platform offline</summary>
        ActivatePlatformRequest = ActivatePlatformOffline,

        /// <summary>Synchronous: activate platform</summary>
        Synchronous = ActivatePlatform,

        /// <summary>Generic business transaction: get default components list</summary>
        GenericBusinessTransaction = GetDefaultComponentsList,

        /// <summary>Check update: check updates</summary>
        CheckUpdate = CheckUpdates,

        /// <summary>Upload registration files: register components</summary>
        UploadRegistrationFiles = RegisterComponents,

        // The transactions the cloud tasks ask the DORDANOR service for:

        /// <summary>Delete CMS content request type</summary>
        DeleteCMSContent = 100,

        /// <summary>IPS request type</summary>
        IPS,

        /// <summary>Activate request type</summary>
        Activate,

        /// <summary>Authenticate user credentials request type</summary>
        AuthenticateUserCredentials,

        /// <summary>Download license request type</summary>
        DownloadLicense,

        /// <summary>Register app request type</summary>
        RegisterApp,

        /// <summary>Contract details request type</summary>
        ContractDetails,

        /// <summary>PC check for updates request type</summary>
        PcCheckForUpdates,

        /// <summary>Query for updates request type</summary>
        QueryForUpdates,

        /// <summary>Query for service contract request type</summary>
        QueryForServiceContract,

        /// <summary>Get license activation request type</summary>
        GetLicenseActivationRequest,

        /// <summary>Get default components request type</summary>
        GetDefaultComponents,

        /// <summary>Register request type</summary>
        Register,

        /// <summary>Set request type</summary>
        Set,

        /// <summary>Deliver content request type</summary>
        PpDeliverContent
    }
}
