namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Types
{
    /// <summary>
    /// The kind of platform a change log entry belongs to.
    /// </summary>
    public enum PlatformType
    {
        Trex,
        Pc
    }
}
