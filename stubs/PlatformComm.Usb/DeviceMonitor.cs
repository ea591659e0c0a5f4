// Stand-in for the PlatformComm host's USB device monitor, which watches the PC's USB bus for
// handhelds plugged in. No handheld can be attached here, so there is nothing for it to report.
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class DeviceMonitor
    {
    }
}
