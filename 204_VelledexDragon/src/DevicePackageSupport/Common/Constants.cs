/*
 * Maps DdProtocol values to the short protocol name strings defined here.
 */
namespace Velledex.Dragon.DevicePackageSupport.Common
{
    public static class Constants
    {
        public const string ProtocolNameHART = "HART";
        public const string ProtocolNameFF = "FF";

        public static string DdProtocolToProtocolName(DdProtocol protocol)
        {
            if (protocol == DdProtocol.HART)
            {
                return ProtocolNameHART;
            }

            // Any value other than HART falls through to here, so None also yields "FF".
            return ProtocolNameFF;
        }
    }
}
