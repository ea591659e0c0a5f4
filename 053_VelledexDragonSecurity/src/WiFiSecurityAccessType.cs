/*
 * Wi-Fi security modes with fixed numeric values; no member has value 5.
 */
namespace Velledex.Dragon.Security
{
    public enum WiFiSecurityAccessType
    {
        Open = 1,
        Shared = 2,
        WpaEnterprise = 3,
        WpaPersonal = 4,
        Wpa2Enterprise = 6,
        Wpa2Personal = 7,
        EightZeroTwo = 8,
    }
}
