// Stand-in for OpenNETCF.Net.NetworkInformation.NetworkInterfaceType of the OpenNETCF library;
// the values are those of the framework's System.Net.NetworkInformation.NetworkInterfaceType.
namespace OpenNETCF.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        Ethernet = 6,
        Wireless80211 = 71
    }
}
