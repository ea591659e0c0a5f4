/*
 * A settable content record implementing IContent. It is built either empty, for XML
 * serialization, or filled from a DragonContent by copying its values one by one. The copy covers
 * most members. IsCertified, InstallType and ContentStatus are not copied and keep their defaults
 * (false and the enums' default values) until set.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using System;
using System.Xml.Serialization;
using Velledex.InPlant.Common.DataTransferObjects;
using Content = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class UpdateContent : IContent
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public UpdateContent()
        {
            
        }
        /// <summary>
        /// A null argument throws NullReferenceException at the first read. Reference-typed members
        /// such as DdDetails and SourceObject end up holding the same objects the source's
        /// properties return, so a change made through either side is seen by both.
        /// </summary>
        public UpdateContent(DragonContent dragonContent)
        {
            this.Id = dragonContent.Id;
            this.PartNumber = dragonContent.PartNumber;
            this.ContentType = dragonContent.ContentType;
            this.IsSelected = dragonContent.IsSelected;
            this.IsCriticalUpdate = dragonContent.IsCriticalUpdate;
            this.TargetPlatform = dragonContent.TargetPlatform;
            this.Name = dragonContent.Name;
            this.Version = dragonContent.Version;
            this.Manufacturer = dragonContent.Manufacturer;
            this.Model = dragonContent.Model;
            this.DdDetails = dragonContent.DdDetails;
            this.Protocol = dragonContent.Protocol;
            this.Details = dragonContent.Details;
            this.Location = dragonContent.Location;
            this.IsAnUpdate = dragonContent.IsAnUpdate;
            this.DeleteAfterOperation = dragonContent.DeleteAfterOperation;
            this.LastUpdateDate = dragonContent.LastUpdateDate;
            this.InstalledDate = dragonContent.InstalledDate;
            this.ExpirationDate = dragonContent.ExpirationDate;
            this.CreationDate = dragonContent.CreationDate;
            this.Size = dragonContent.Size;
            this.HumanReadableFileSize = dragonContent.HumanReadableFileSize;
            this.SourceObject = dragonContent.SourceObject;
        }

        public string Id { get; set; }
        public string PartNumber { get; set; }
        public Content ContentType { get; set; }
        public bool IsSelected { get; set; }
        public bool IsCertified { get; set; }
        public string TargetPlatform { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Skipped by XmlSerializer, so its value is lost in a serialize and deserialize round
        /// trip. XmlSerializer cannot serialize an interface-typed member in any case.
        /// </summary>
        [XmlIgnore] public IDdDetails DdDetails { get; set; }
        public CommunicationProtocol Protocol { get; set; }
        public string Details { get; set; }
        public string Location { get; set; }
        public bool IsAnUpdate { get; set; }
        public bool DeleteAfterOperation { get; set; }
        public string LastUpdateDate { get; set; }
        public string InstalledDate { get; set; }
        public string ExpirationDate { get; set; }
        public DateTime CreationDate { get; set; }
        public double Size { get; set; }
        public string HumanReadableFileSize { get; set; }
        public object SourceObject { get; set; }
        public InstallType InstallType { get; set; }
        public ContentStatus ContentStatus { get; set; }
        public bool IsCriticalUpdate { get; set; }
    }
}
