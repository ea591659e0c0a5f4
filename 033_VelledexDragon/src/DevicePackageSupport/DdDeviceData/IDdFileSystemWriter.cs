/*
 * Write access to a DD folder tree: copies an item's files in, or deletes them, optionally keeping
 * named files.
 */
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;

using System.Collections.Generic;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceData
{
    public interface IDdFileSystemWriter
    {
        string Ddrootpath { get; }

        void Update(DdItem ddItem, string sourceFilePath);
        void Delete(DdItem ddItem);
        void Delete(DdItem ddItem, List<string> excludedFiles);
    }
}
