namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// None = 0 is the default for an unset value.
    /// </summary>
    public enum PlatformType
    {
        None = 0,
        Pc = 1,
        Trex = 2
    }
}
