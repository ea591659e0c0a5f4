/*
 * Builds the IPS-side PlatformInformation from a platform-comm Platform by copying the platform's
 * Id.Id into a PlatformIdentifier and reducing its AvailableConnectionTypes through
 * PlatformIpsEnumMapper.ToIpsEnum to a list without None entries.
 */
using System.Collections.Generic;

using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.PlatformComm.Interfaces.Enrollment;

using IpsConnectionType = Velledex.InPlant.Services.IPS.ConnectionService.Common.ConnectionType;

namespace Velledex.InPlant.Services.IPS.ConnectionService.Helpers
{
    public static class PlatformIpsMapper
    {
        public static PlatformInformation MaptoIps(Platform platform)
        {
            // The platform must be non-null, since it is dereferenced here without a check.
            PlatformIdentifier platformIdentifier = new PlatformIdentifier(platform.Id.Id);

            IEnumerable<IpsConnectionType> ipsConnectionTypes = PlatformIpsEnumMapper.ToIpsEnum(platform.AvailableConnectionTypes);

            return new PlatformInformation(platformIdentifier, ipsConnectionTypes);
        }
    }
}
