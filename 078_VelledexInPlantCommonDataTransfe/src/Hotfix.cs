/*
 * Serializable record of a hotfix name and its installed date.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Hotfix
    {
        public string HotfixName { get; set; }
        public DateTime InstalledDate { get; set; }
    }
}
