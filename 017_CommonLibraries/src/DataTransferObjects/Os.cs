/*
 * Serializable description of an installed operating system with its build, service packs and
 * hotfixes.
 */
using System;
using System.Collections.Generic;

namespace CommonLibraries.DataTransferObjects
{
    [Serializable()]
    public class Os
    {
        public string OsName { get; set; }
        public string Build { get; set; }
        /// <summary>
        /// Both lists stay null until a caller sets them.
        /// </summary>
        public List<ServicePack> ServicePacks { get; set; }
        public List<Hotfix> Hotfixes { get; set; }

    }
}
