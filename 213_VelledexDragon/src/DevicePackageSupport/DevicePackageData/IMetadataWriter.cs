using System.Collections.Generic;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Records and removes the metadata of installed device packages.
    /// </summary>
    public interface IMetadataWriter
    {
        /// <summary>
        /// Adds the manifest, or updates the stored one of the same package.
        /// </summary>
        void Insert(DevicePackageManifest manifest);

        void Insert(IEnumerable<DevicePackageManifest> manifests);

        void Delete(string packageName);

        void DeleteUsingContain(string packageName);
    }
}
