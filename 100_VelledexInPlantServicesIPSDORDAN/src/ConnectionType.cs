/*
 * Holds four connection-mode string constants; note that Connected holds the text "cloud".
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    public static class ConnectionType
    {
        
        public const string Connected = "cloud";
        public const string Disconnected = "disconnected";
        public const string Secured = "secured";
        public const string Mock = "mock";

    }
}
