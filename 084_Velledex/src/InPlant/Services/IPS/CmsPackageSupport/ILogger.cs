namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    /// <summary>
    /// Logger interface.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes the log.
        /// </summary>
        /// <param name="message">The message.</param>
        void Log(object message);
    }
}
