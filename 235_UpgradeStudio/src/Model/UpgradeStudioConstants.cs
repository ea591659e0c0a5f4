using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Common.Configurations;

namespace UpgradeStudio.Model
{
    /// <summary>
    /// The Upgrade Studio's local repository folders (user settings, User.config), made at start.
    /// </summary>
    public static class UpgradeStudioConstants
    {
        public static class Repositories
        {
            private static readonly ISettings UserSettings = new AppConfigSettings(Configuration.User);

            public static string DordanorContentFolder = ApplicationConstants.Repositories.DordanorContentFolder;
            public static string DordanorInstallBaseFolder = ApplicationConstants.Repositories.DordanorInstallBaseFolder;
            public static string DordanorProductFolder = ApplicationConstants.Repositories.DordanorProductFolder;
            public static string IpsContentFolder = ApplicationConstants.Repositories.IpsContentFolder;
            public static string IpsRegistrationFileFolder = ApplicationConstants.Repositories.IpsRegistrationFileFolder;
            public static string IpsTranscribedFolder = ApplicationConstants.Repositories.IpsTranscribedFolder;
            public static string PlatformIncomingFolder = ApplicationConstants.Repositories.PlatformIncomingFolder;
            public static string UsersFolder = UserSettings.GetValue("UsersRepository");
            public static string DeviceFilesFolder = UserSettings.GetValue("DeviceFilesRepository");
        }
    }
}
