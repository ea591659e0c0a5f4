/*
 * Serializable operating system description: name, build, and lists of installed service packs and
 * hotfixes.
 */
using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Os
    {
        public  string OsName { get; set; }
        public string Build { get; set; }
        public List<ServicePack> ServicePacks { get; set; }
        public List<Hotfix> Hotfixes { get; set; }
    }
}
