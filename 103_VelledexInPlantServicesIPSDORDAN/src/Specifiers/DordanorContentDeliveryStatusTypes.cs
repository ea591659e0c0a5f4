namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides all DORDANOR Client Content Delivery Status Types.
    /// </summary>
    public enum DordanorContentDeliveryStatusTypes
    {
        /// <summary>
        /// Invalid Content Delivery Request type
        /// </summary>
        InvalidContentDeliveryStatusType,

        /// <summary>
        /// The first member is Invalid with value zero, so an unset status field reads as
        /// InvalidContentDeliveryStatusType, and ReadyForDownload starts at one.
        /// </summary>
        ReadyForDownload,

        SuccessfullyDownloaded,

        Inprogress,

        InstalledSuccessfully,

        CancelDownload,

        CancelInstallation,

        PauseDownload,

        Uninstalled,

        DownloadTerminated,

        FailedDownload,

        /// <summary>
        /// Values are implicit and numbered by position, so inserting or reordering members changes
        /// the numbers of every later member.
        /// </summary>
        FailedInstallation,

        /// <summary>
        /// Content added to the platform's install base
        /// </summary>
        AddContent,

        /// <summary>
        /// The delivery has ended
        /// </summary>
        End
    }
}
