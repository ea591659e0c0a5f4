/*
 * Serializable description of an installed application: identity, content type, publisher, install
 * date and version (both kept as strings), plus key/value detail pairs.
 */
using System;
using Velledex.InPlant.Common.DataTransferObjects.Types;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Application
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ContentType Type { get; set; }
        public string Publisher { get; set; }
        public string InstalledDate { get; set; }
        public ContentDetail[] Details { get; set; }
        public string Version { get; set; }
    }
}
