// Stand-in for the PlatformComm host's USB connection manager, which offers a connection for each
// handheld the device monitor reports on the USB bus. The stand-in's monitor finds no handheld,
// so no USB connection is ever offered; the TCP connections of the host are unaffected.
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class EventDrivenUsbConnectionManager : DisposableResourceBase, IConnectionManager
    {
        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        public EventDrivenUsbConnectionManager(PlatCommUploader uploader, DeviceMonitor deviceMonitor)
        {
            if (uploader == null)
                throw new ArgumentNullException("uploader");
            if (deviceMonitor == null)
                throw new ArgumentNullException("deviceMonitor");
            Sync.FinishInitialization();
        }

        /// <summary>
        /// Starts watching the USB bus, where no handheld can be attached here.
        /// </summary>
        public void Start()
        {
            Sync.ExecuteEnsuringNotDisposed(() => { });
        }

        protected override void HandleDisposing()
        {
        }
    }
}
