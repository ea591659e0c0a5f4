/*
 * Serializable registration record for one system: timestamp, time zone, regional settings, system
 * id, hardware attributes, installed software and swappable modules. The RegistrationFlag element
 * and the InstalledOs element in Software are written under the same condition. Location, download
 * time and file size are XmlIgnore'd.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class RegistrationFile
    {
        public string TimeStamp { get; set; }
        public string TimeZone { get; set; }
        public string RegionalSettings { get; set; }
        public string SystemId { get; set; }
        public SystemAttribute SystemAttributes { get; set; }
        public Software Software { get; set; }
        public List<Swappable> Swappables { get; set; }
        public bool RegistrationFlag { get; set; }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeRegistrationFlag and writes RegistrationFlag only
        /// when this returns true, that is, when InstalledOs exists and OsName is non-empty; with
        /// OsName "" the element is left out. Software itself is dereferenced, so it must be set
        /// before serializing.
        /// </summary>
        public bool ShouldSerializeRegistrationFlag()
        {
            return Software.InstalledOs != null && !string.IsNullOrEmpty(Software.InstalledOs.OsName);
        }
        [XmlIgnore]
        public string Location { get; set; }
        [XmlIgnore]
        public virtual string DownloadedDateTime { get; set; }
        [XmlIgnore]
        public virtual long FileSize { get; set; }
    }
}
