/*
 * Serializable record of one installed hotfix: its name and install date.
 */
using System;

namespace CommonLibraries.DataTransferObjects
{
    [Serializable()]
    public class Hotfix
    {
        public string HotfixName { get; set; }
        public DateTime InstalledDate { get; set; }
    }

}
