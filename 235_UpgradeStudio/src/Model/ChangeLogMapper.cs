using Velledex.InPlant.Application.Fred.LanguageResources;

namespace UpgradeStudio.Model
{
    /// <summary>
    /// Change log entries are recorded with their English description; this gives the text in the
    /// current language. A description it does not know is shown as recorded.
    /// </summary>
    public static class ChangeLogMapper
    {
        public static string MapToLocalDescription(string description)
        {
            switch (description)
            {
                case "Activation":
                    return MainResources.ChangeLogActivation;
                case "History tracking started.":
                    return MainResources.ChangeLogHistoryTrackingStarted;
                case "Installed contents":
                    return MainResources.ChangeLogInstalledContents;
                case "Uninstalled contents":
                    return MainResources.ChangeLogUninstalledContents;
                default:
                    return description;
            }
        }
    }
}
