/*
 * Lists the states a progress item passes through; every alias shares its base member's integer
 * value, so comparisons and switch cases treat an alias exactly as that member.
 */
namespace Velledex.InPlant.Application.Fred.CustomUserControls
{
    public enum ProgressStatus
    {
        NotStarted,
        Started,
        Success,
        Timeout,
        Failed,
        Partial,
        // The other names the screens give these states.
        Pending = NotStarted,
        Queued = NotStarted,
        InProcess = Started,
        InProgress = Started,
        Downloading = Started,
        Completed = Success,
        Succeeded = Success,
        OperationSuccess = Success,
        TimedOut = Timeout,
        Error = Failed,
        OperationFailed = Failed,
        CannotComplete = Failed
    }
}
