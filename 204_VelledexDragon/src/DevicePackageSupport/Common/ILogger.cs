namespace Velledex.Dragon.DevicePackageSupport.Common
{
    /// <summary>
    /// Logger handed to the device package readers, writers and installers. Its callers only hold
    /// and pass it on; they call no member of it.
    /// </summary>
    public interface ILogger
    {
    }
}
