namespace Velledex.InPlant.Application.Fred.CustomUserControls
{
    /// <summary>
    /// Partial is not treated as done by the completion count.
    /// </summary>
    public enum ProgressStatus
    {
        NotStarted,
        Started,
        Success,
        Timeout,
        Failed,
        Partial
    }
}
