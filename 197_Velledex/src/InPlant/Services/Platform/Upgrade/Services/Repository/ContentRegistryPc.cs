namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    using Dragon.Utility;
    using Dragon.Utility.Log;
    using Dragon.Utility.Settings;
    using Common;

    /// <summary>
    /// Records each installed content as "&lt;id&gt;.xml" in the contents folder: the content
    /// serialized with its kind and manifest. The file's time is the installation date.
    /// </summary>
    public class ContentRegistryPc : IContentRegistry
    {
        private const string RegistryFileExtension = ".xml";

        private static readonly XmlSerializer ContentSerializer = new XmlSerializer(typeof(Content));

        private readonly ILog _log;
        private readonly string _contentsFolder;

        /// <summary>
        /// Reads the contents folder from the PC edition section of the settings.
        /// </summary>
        public ContentRegistryPc(ISettings settings)
            : this(settings, Constants.UpgradeService.PcId)
        {
        }

        /// <param name="settings">The settings holding the ContentsFolder value.</param>
        /// <param name="upgradeServiceId">The settings section to read.</param>
        public ContentRegistryPc(ISettings settings, string upgradeServiceId)
        {
            _log = LogManager.Logger;

            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            if (upgradeServiceId == null)
            {
                throw new ArgumentNullException("upgradeServiceId");
            }

            _contentsFolder = EnvironmentExtensions.ExpandEnvironmentVariables(
                settings.ReadValue<string>(upgradeServiceId, Constants.RegKeyName.ContentsFolder));
        }

        #region IContentRegistry implementation

        public void AddContent(Content content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            _log.Trace("Registering the content {0}", content);
            Directory.CreateDirectory(_contentsFolder);

            using (var writer = new StreamWriter(GetRegistryFilePath(content.Id)))
            {
                ContentSerializer.Serialize(writer, content);
            }
        }

        public IEnumerable<Content> GetContents()
        {
            var contents = new List<Content>();

            if (!Directory.Exists(_contentsFolder))
            {
                return contents;
            }

            foreach (string file in Directory.GetFiles(_contentsFolder, "*" + RegistryFileExtension))
            {
                using (var reader = new StreamReader(file))
                {
                    contents.Add((Content)ContentSerializer.Deserialize(reader));
                }
            }

            return contents;
        }

        /// <summary>
        /// The PC edition registers no device descriptions.
        /// </summary>
        public IEnumerable<DeviceInfoMetaData> GetDevices()
        {
            return new DeviceInfoMetaData[0];
        }

        /// <exception cref="ArgumentException">The content is not registered.</exception>
        public ContentInfo GetContentInfo(string contentId)
        {
            string filePath = GetRegistryFilePath(contentId);

            if (!File.Exists(filePath))
            {
                _log.Error("The content is not registered: {0}", contentId);
                throw new ArgumentException(string.Format("The content is not registered: {0}", contentId), "contentId");
            }

            return new ContentInfo { ContentId = contentId, InstallationDate = File.GetLastWriteTime(filePath) };
        }

        public bool Exists(string contentId)
        {
            return File.Exists(GetRegistryFilePath(contentId));
        }

        public void RemoveContent(Content content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            _log.Trace("Unregistering the content {0}", content);
            File.Delete(GetRegistryFilePath(content.Id));
        }

        #endregion

        private string GetRegistryFilePath(string contentId)
        {
            if (string.IsNullOrEmpty(contentId) || contentId.IndexOfAny(new[] { '/', '\\' }) >= 0 || contentId == "..")
            {
                throw new ArgumentException(string.Format("The content ID is not a valid file name: {0}", contentId), "contentId");
            }

            return Path.Combine(_contentsFolder, contentId + RegistryFileExtension);
        }
    }
}
