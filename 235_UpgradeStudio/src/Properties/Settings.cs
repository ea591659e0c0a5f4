using System.Configuration;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;

namespace UpgradeStudio.Properties
{
    /// <summary>
    /// The application and user settings of Settings.settings (user values are kept per user by the
    /// framework's settings provider).
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SavedCulture
        {
            get { return (string)this["SavedCulture"]; }
            set { this["SavedCulture"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool RememberPassword
        {
            get { return (bool)this["RememberPassword"]; }
            set { this["RememberPassword"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowNoticeTrexRestart
        {
            get { return (bool)this["ShowNoticeTrexRestart"]; }
            set { this["ShowNoticeTrexRestart"] = value; }
        }

        [UserScopedSetting]
        public TrexChangeLogs PlatformChangeLogs
        {
            get { return (TrexChangeLogs)this["PlatformChangeLogs"]; }
            set { this["PlatformChangeLogs"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool AllowDownloadSelection
        {
            get { return (bool)this["AllowDownloadSelection"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool AllowInstallSelection
        {
            get { return (bool)this["AllowInstallSelection"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("2018")]
        public string CopyrightYear
        {
            get { return (string)this["CopyrightYear"]; }
        }
    }
}
