namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States
{
    /// <summary>
    /// Whether the platform's activation (registration) is done.
    /// </summary>
    public enum PlatformActivationState
    {
        Unknown,
        NotActivated,
        Activated,
        Issue
    }
}
