/*
 * Common abstract base for DdDevice and DdDictionary, with no members.
 */
using Velledex.Dragon.DevicePackageSupport.Common;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceIM
{
    public abstract class DdItem
    {
        protected DdItem() { }
    }
}
