// Stand-in for the PlatformComm host's uploader, which puts PlatformComm on a handheld attached
// over USB before its USB link may be used, and keeps the USB links it is uploading to stopped.
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class PlatCommUploader
    {
        /// <summary>
        /// The USB links the uploader stops while it uploads.
        /// </summary>
        public EventDrivenUsbConnectionManager UsbLinkStopList { get; set; }
    }
}
