using System;
using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Swappables.Plugins
{
    /// <summary>
    /// 	Provides abstraction applicable to each type of update that can be performed swapping particular part
    /// 	of upgrade content.
    /// </summary>
    public interface ISwappableFirmware
    {
        /// <summary>
        /// Selects the plug-in library, whose file name carries this id in hex.
        /// </summary>
        byte SwappableId { get; }

        /// <summary>
        /// Returns whether installing firmware from the given file succeeded.
        /// </summary>
        bool Update(string firmwarePath);

        IEnumerable<FirmwareInformation> GetInstalledFirmware();
    }

    public class FirmwareInformation
    {
        public FirmwareInformation(string name, ContentVersion version)
		{
            if (name == null)
            {
                throw new ArgumentNullException("name");	
            }

            // A null name gets ArgumentNullException; an empty name gets ArgumentException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }

            this.Version = version;
            this.Name = name;
        }

        public string Name { get; private set; }

        public ContentVersion Version { get; private set; }
    }
}
