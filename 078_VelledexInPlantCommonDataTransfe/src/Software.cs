/*
 * Serializable software inventory: the installed operating system and the list of installed
 * applications.
 */
using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Software
    {
        public Os InstalledOs { get; set; }

        /// <summary>
        /// XmlSerializer writes InstalledOs only when this is true, so a null OS or an empty OsName
        /// leaves the element out entirely.
        /// </summary>
        public bool ShouldSerializeInstalledOs()
        {
            return InstalledOs != null && !string.IsNullOrEmpty(InstalledOs.OsName);
        }
        public List<Application> Applications { get; set; }
    }
}
