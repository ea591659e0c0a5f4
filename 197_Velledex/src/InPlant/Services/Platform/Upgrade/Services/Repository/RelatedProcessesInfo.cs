namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// The processes that hold the files of the packages whose file name contains Key; they are
    /// closed before such a package's applications are replaced or removed.
    /// </summary>
    [Serializable]
    public class RelatedProcessesInfo
    {
        [XmlAttribute]
        public string Key { get; set; }

        /// <summary>
        /// Process names without the extension, as Process.GetProcessesByName takes them.
        /// </summary>
        [XmlElement("Process")]
        public string[] ProcessNames { get; set; }
    }
}
