using System;
using System.IO;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Xunit;

namespace Velledex.Tests.Handheld
{
    /// <summary>
    /// The handheld's OS content repository (134): a .cab goes to the core application updates
    /// folder; an .nb0 image of no known type is refused before the flash store (135) is opened.
    /// </summary>
    public class OsContentRepositoryTests : IDisposable
    {
        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _source;
        private readonly string _updates;
        private readonly OsContentRepository _repository;

        public OsContentRepositoryTests()
        {
            _source = Directory.CreateDirectory(Path.Combine(_work, "package")).FullName;
            _updates = Directory.CreateDirectory(Path.Combine(_work, "CoreAppUpdates")).FullName;
            var settings = new MemorySettings();
            settings.WriteValue("003952BD-9FD4-0777-B962-183242C8598B", "CoreAppUpdatesPath", SettingsValueKind.String, _updates);
            settings.WriteValue("003952BD-9FD4-0777-B962-183242C8598B", "DiskSpaceLimit", SettingsValueKind.Integer, 1024);
            _repository = new OsContentRepository(settings);
        }

        public void Dispose()
        {
            Directory.Delete(_work, true);
        }

        [Fact]
        public void A_cab_is_moved_into_the_core_application_updates_folder()
        {
            File.WriteAllText(Path.Combine(_source, "shell.cab"), "cab bytes");

            _repository.Install(new OsContent("OS-CAB", new ContentManifest { Id = "OS-CAB" }, "shell.cab"), _source);

            Assert.Equal("cab bytes", File.ReadAllText(Path.Combine(_updates, "shell.cab")));
            Assert.False(File.Exists(Path.Combine(_source, "shell.cab")));
        }

        [Fact]
        public void An_nb0_of_no_known_image_type_is_refused_before_the_flash_store_is_opened()
        {
            File.WriteAllText(Path.Combine(_source, "splash.nb0"), "image bytes");

            var e = Assert.Throws<ArgumentOutOfRangeException>(() =>
                _repository.Install(new OsContent("OS-IMAGE", new ContentManifest { Id = "OS-IMAGE" }, "splash.nb0"), _source));

            Assert.Equal("imageType", e.ParamName);
            Assert.Empty(Directory.GetFiles(_updates));
        }
    }
}
