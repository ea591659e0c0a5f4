namespace UpgradeStudio
{
    /// <summary>
    /// Keys of the application's appSettings (UpgradeStudio.exe.config).
    /// </summary>
    public static class AppConfigKey
    {
        public const string FredBootstrapSetting = "FredBootstrapSetting";
        public const string AutoUpdateEnabled = "AutoUpdateEnabled";
        public const string ExcludePcPlatform = "ExcludePcPlatform";
        public const string RegistrationDelayTime = "RegistrationDelayTime";
    }
}
