/*
 * Serializable registration record holding time, locale, system id, embedded platform hardware
 * data and installed contents; the XmlIgnore members are left out by XmlSerializer and so exist
 * only in memory.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;

namespace Velledex.InPlant.InformationModel.Platform
{
    /// <summary>
    ///     This class will hold the system attributes.
    ///     SystemId - UUID for Client 
    /// </summary>
    [Serializable]
    public class RegistrationInformation
    {
        public string TimeStamp { get; set; }

        public string TimeZone { get; set; }

        public string RegionalSettings { get; set; }

        public string SystemId { get; set; }

        public PlatformInformation PlatformInformation { get; set; }

        public List<Content> Contents { get; set; }

        public bool RegistrationFlag { get; set; }

        [XmlIgnore]
        public string Location { get; set; }

        /// <summary>
        /// Virtual, so a derived type may override how this value and FileSize are obtained.
        /// </summary>
        [XmlIgnore]
        public virtual string DownloadedDateTime { get; set; }

        [XmlIgnore]
        public virtual long FileSize { get; set; }

    }
}
