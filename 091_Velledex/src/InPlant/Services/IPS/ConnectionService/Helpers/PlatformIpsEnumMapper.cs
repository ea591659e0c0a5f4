/*
 * Converts platform-comm connection-type values, each of which may combine several flags, into a
 * flat list of the IPS connection-type enum. ToIpsEnum splits each input value into the defined
 * members whose bits it has set and maps each one through ElementSwitcher. It then drops any None
 * entries. An empty input gives an empty list, and a null input throws when the foreach starts.
 */
using System;
using System.Collections.Generic;

using Velledex.PlatformComm.Interfaces.Enrollment;

using IpsConnectionTypeEnum = Velledex.InPlant.Services.IPS.ConnectionService.Common.ConnectionType;
using PlatformCommConnectionTypeEnum = Velledex.PlatformComm.Infrastructure.Connectivity.Connections.ConnectionType;

namespace Velledex.InPlant.Services.IPS.ConnectionService.Helpers
{
    public static class PlatformIpsEnumMapper
    {
        public static IEnumerable<IpsConnectionTypeEnum> ToIpsEnum(IEnumerable<PlatformCommConnectionTypeEnum> connectionType)
        {
            List<IpsConnectionTypeEnum> ipsConnectionTypes = new List<IpsConnectionTypeEnum>();

            foreach (PlatformCommConnectionTypeEnum platformCommConnectionType in connectionType)
            {
                // Enum.GetValues lists every defined member, and HasFlag is true for each member
                // whose bits are all set in the input, so a combined value gives one entry per
                // member; for example, an input combining TcpEthernet and Usb adds both, in
                // GetValues order, and two inputs sharing a flag add it twice.
                foreach (PlatformCommConnectionTypeEnum ipsConnection in Enum.GetValues(typeof(PlatformCommConnectionTypeEnum)))
                {
                    if (platformCommConnectionType.HasFlag(ipsConnection))
                    {
                        ipsConnectionTypes.Add(ElementSwitcher(ipsConnection));
                    }
                }
            }

            // None can enter through a matching None member or through ElementSwitcher's default;
            // removing it leaves only the mapped connection types.
            if (ipsConnectionTypes.Count > 0 && ipsConnectionTypes.Contains(IpsConnectionTypeEnum.None))
            {
                ipsConnectionTypes.RemoveAll(ipsConnectionType => ipsConnectionType == IpsConnectionTypeEnum.None);
            }

            return ipsConnectionTypes;
        }

        /// <summary>
        /// Matches members one to one by name; any other member falls to default and becomes None,
        /// which ToIpsEnum then strips.
        /// </summary>
        private static IpsConnectionTypeEnum ElementSwitcher(PlatformCommConnectionTypeEnum connectionType)
        {
            switch (connectionType)
            {
                case PlatformCommConnectionTypeEnum.None: return IpsConnectionTypeEnum.None;
                case PlatformCommConnectionTypeEnum.TcpEthernet: return IpsConnectionTypeEnum.TcpEthernet;
                case PlatformCommConnectionTypeEnum.TcpWiFi: return IpsConnectionTypeEnum.TcpWiFi;
                case PlatformCommConnectionTypeEnum.TcpCellular: return IpsConnectionTypeEnum.TcpCellular;
                case PlatformCommConnectionTypeEnum.Usb: return IpsConnectionTypeEnum.Usb;
                case PlatformCommConnectionTypeEnum.TcpBluetooth: return IpsConnectionTypeEnum.TcpBluetooth;
                default: return IpsConnectionTypeEnum.None;
            }
        }
    }
}
