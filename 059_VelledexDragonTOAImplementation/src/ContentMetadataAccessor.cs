/*
 * Decides whether a target is core by reading a per-target XML metadata file from a folder named
 * in registry settings. The file is scanned for the first Key element whose text is "iscore" in
 * any case, and the element after it supplies the value. A missing file or any read or parse error
 * is logged and yields false, so callers never see an exception from the file access.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using System;
    using System.IO;
    using System.Xml;
    using Velledex.Dragon.TOA.Interface;
    using Velledex.Dragon.Utility;
    using Velledex.Dragon.Utility.Log;
    using Velledex.Dragon.Utility.Settings;

    public class ContentMetadataAccessor : IContentMetadataAccessor
    {
        public const string UpgradeServiceId = "003952BD-9FD4-0777-B962-183242C8598B";
        private readonly RegistrySettings _settings;
        private readonly ILog _log;

        public ContentMetadataAccessor(RegistrySettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            _log = LogManager.Logger;
            _settings = settings;
        }

        public bool IsCore(TargetReference targetReference)
        {
            var isCore = false;
            var folderPath = _settings.ReadValue<string>(UpgradeServiceId, "ContentsFolder").ExpandEnvironmentVariables();

            // For TargetId App1 the file is App1.xml inside the configured folder.
            var filePath = Path.Combine(folderPath, string.Format("{0}.xml", targetReference.TargetId));

            if (File.Exists(filePath))
            {
                try
                {
                    var reader = XmlReader.Create(filePath);
                    using (reader)
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Key" && "iscore" == reader.ReadElementString().ToLower())
                            {
                                reader.Read();

                                // The first iscore key settles the answer: only a value of true,
                                // in any case, sets the flag, and the loop exits either way, so
                                // later keys are never read.
                                if (reader.ReadElementString().ToLower() == "true")
                                {
                                    isCore = true;
                                    break;
                                }

                                break;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _log.Error("exception caught reading content metadata file: {0}\n{1}", filePath, exception.Message);
                }
            }
            else
            {
                _log.Error("The contents metadata file does not exist: {0}", filePath);
            }
            return isCore;
        }
    }
}
