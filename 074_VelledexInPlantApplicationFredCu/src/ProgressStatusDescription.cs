using Velledex.InPlant.Application.Fred.LanguageResources;

namespace Velledex.InPlant.Application.Fred.CustomUserControls
{
    /// <summary>
    /// The text a progress report item shows for its status.
    /// </summary>
    public static class ProgressStatusDescription
    {
        public static string GetStatusDescription(ProgressStatus status)
        {
            switch (status)
            {
                case ProgressStatus.Started:
                    return MainResources.ProgressStatusStarted;
                case ProgressStatus.Success:
                    return MainResources.ProgressStatusSuccess;
                case ProgressStatus.Timeout:
                    return MainResources.ProgressStatusTimeout;
                case ProgressStatus.Failed:
                    return MainResources.ProgressStatusFailed;
                case ProgressStatus.Partial:
                    return MainResources.ProgressStatusPartial;
                default:
                    return MainResources.ProgressStatusNotStarted;
            }
        }
    }
}
