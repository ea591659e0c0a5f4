namespace Velledex.InPlant.Common.Status.Fred
{
    /// <summary>
    /// The state of one long-running operation on a platform, such as an install notification or
    /// a content registration.
    /// </summary>
    public enum OperationState
    {
        NotStarted,
        Started,
        Success,
        Failed,
        Timedout
    }
}
