using System;
using System.IO;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace UpgradeDeviceExample
{
    /// <summary>
    /// Installs OS contents through the handheld's OS content repository (134): a .cab goes to the
    /// core application updates folder that the device's autostart installs from; an .nb0 image
    /// whose name is no known image type is refused before the flash store (135) is opened.
    /// </summary>
    public static class Program
    {
        private const string UpgradeServiceId = "003952BD-9FD4-0777-B962-183242C8598B";

        public static int Main(string[] args)
        {
            string work = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (Directory.Exists(work))
            {
                Directory.Delete(work, true);
            }
            string source = Path.Combine(work, "package");
            string updates = Path.Combine(work, "CoreAppUpdates");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(updates);
            File.WriteAllText(Path.Combine(source, "shell.cab"), "cab bytes");
            File.WriteAllText(Path.Combine(source, "splash.nb0"), "image bytes");

            var settings = new MemorySettings();
            settings.WriteValue(UpgradeServiceId, "CoreAppUpdatesPath", SettingsValueKind.String, updates);
            settings.WriteValue(UpgradeServiceId, "DiskSpaceLimit", SettingsValueKind.Integer, 1024);
            var repository = new OsContentRepository(settings);

            repository.Install(new OsContent("OS-CAB", new ContentManifest { Id = "OS-CAB" }, "shell.cab"), source);
            Console.WriteLine("Core application updates: " + string.Join(", ", Array.ConvertAll(Directory.GetFiles(updates), Path.GetFileName)));

            try
            {
                repository.Install(new OsContent("OS-IMAGE", new ContentManifest { Id = "OS-IMAGE" }, "splash.nb0"), source);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.WriteLine("splash.nb0 refused: " + e.Message.Split('\n')[0]);
            }
            return 0;
        }
    }
}
