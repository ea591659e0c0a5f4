/*
 * Holds the service identifier as a compile-time constant GUID string.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public class Constants
    {
        public const string ServiceId = "00169CE1-2841-0777-AEDC-CBC70800783D";
    }
}
