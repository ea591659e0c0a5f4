/*
 * Serializable description of one content item: identity, part number, content type, location,
 * publisher, version, byte length, targeted platform and key/value/detail entries. XmlSerializer
 * writes the creation date and status but skips the download time, update flag and install type,
 * so those exist only in memory.
 */
using System;
using System.Xml.Serialization;
using Velledex.Dragon;
using Velledex.InPlant.Common.DataTransferObjects.Types;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Content
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PartNumber { get; set; }
        public ContentType ContentType { get; set; }
        public string Location { get; set; }
        public string Publisher { get; set; }
        public string Version { get; set; }
        public long Length { get; set; }
        public string TargetedPlatformId { get; set; }
        public Data[] ContentDetails { get; set; }
        /// <summary>
        /// XmlIgnore keeps this out of serialized XML, so it is lost on a round trip through
        /// XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public virtual string DownloadedDateTime { get; set; }
        public virtual string CreationDate { get; set; }
        public virtual ContentStatus ContentStatus { get; set; }
        [XmlIgnore]
        public virtual bool IsUpdate { get; set; }
        [XmlIgnore]
        public InstallType InstallType { get; set; }
    }
}
