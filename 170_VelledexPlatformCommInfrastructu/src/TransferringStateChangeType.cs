namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    public enum TransferringStateChangeType
    {
        Initiated,
        Created,
        Reserved,
        Resumed,
        Paused,
        ProgressChanged,
        Completed,
        Cancelled,
        Error,

        // The names the transfer request receiver uses for the same changes.
        InitiateInProgress = Initiated,
        InProgress = ProgressChanged,
        Canceled = Cancelled,
        Failed = Error,
        Failures = Error,

        // The names the status request receiver uses for the same changes.
        Added = Initiated,
        SendingInitiated = Created,
        SendingInitiationWaiting = Reserved,
        SendingInProgress = ProgressChanged,
        SendingInitiatedFailed = Cancelled,
        SendingOk = Completed,
        SendingFailed = Error
    }
}
