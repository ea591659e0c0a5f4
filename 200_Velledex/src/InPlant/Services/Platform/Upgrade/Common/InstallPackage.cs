using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// An install package: its contents and the manifest that says how to install them.
    /// </summary>
    [Serializable]
    public class InstallPackage
    {
        public InstallPackage()
        {
        }

        public InstallPackage(string id, InstallPackageManifest manifest, Content[] contents)
        {
            Id = id;
            Manifest = manifest;
            Contents = contents;
        }

        public string Id { get; set; }

        public InstallPackageManifest Manifest { get; set; }

        public Content[] Contents { get; set; }

        /// <summary>
        /// Reads an install package written as XML in the upgrade utility format.
        /// </summary>
        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        /// <exception cref="InvalidOperationException">The file is not a valid install package.</exception>
        public static InstallPackage Create(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("The install package manifest is not found", fileName);
            }

            var serializer = new XmlSerializer(typeof(InstallPackage));
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(fileName, settings))
            {
                return (InstallPackage)serializer.Deserialize(reader);
            }
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
