using Velledex.InPlant.Common.Helpers;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// Names of this PC as a platform: the orchestrator registers it under its fully qualified
    /// host name.
    /// </summary>
    public static class PlatformConstants
    {
        public static readonly string HostName = Names.GetFQDN();
    }
}
