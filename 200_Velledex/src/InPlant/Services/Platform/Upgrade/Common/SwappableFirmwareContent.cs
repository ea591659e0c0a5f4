using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Firmware for the swappable module with the given identifier.
    /// </summary>
    [Serializable]
    public class SwappableFirmwareContent : Content
    {
        public SwappableFirmwareContent()
        {
        }

        public SwappableFirmwareContent(string id, ContentManifest manifest, byte swappableId)
            : base(id, manifest)
        {
            SwappableId = swappableId;
        }

        public byte SwappableId { get; set; }
    }
}
