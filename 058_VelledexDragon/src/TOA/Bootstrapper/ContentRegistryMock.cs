using Velledex.Dragon.Utility.Settings;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// The device's content registry for the TOA bootstrapper: the file based registry of the
    /// upgrade service, reading its contents folder from the device's upgrade service section
    /// instead of the PC one.
    /// </summary>
    public class ContentRegistryMock : ContentRegistryPc
    {
        public ContentRegistryMock(ISettings settings)
            : base(settings, Constants.UpgradeService.Id)
        {
        }

        /// <summary>
        /// A registry over the given contents folder.
        /// </summary>
        public static ContentRegistryMock Create(string contentsFolder)
        {
            var settings = new MemorySettings();
            settings.WriteValue(Constants.UpgradeService.Id, Constants.RegKeyName.ContentsFolder, SettingsValueKind.String, contentsFolder);
            return new ContentRegistryMock(settings);
        }
    }
}
