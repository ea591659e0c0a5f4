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
        GetContractDetails
    }
}
