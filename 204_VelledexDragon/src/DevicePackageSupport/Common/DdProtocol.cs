/*
 * Lists the device-description protocols, with None as the default zero value.
 */
namespace Velledex.Dragon.DevicePackageSupport.Common
{
    public enum DdProtocol
    {
        None,
        HART,
        FoundationFieldbus
    }
}
