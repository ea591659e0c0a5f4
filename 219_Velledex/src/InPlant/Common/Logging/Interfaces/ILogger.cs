namespace Velledex.InPlant.Common.Logging.Interfaces
{
    /// <summary>
    /// Logger to capture logging statements
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Check if a message to be logged should be captured
        /// </summary>
        /// <param name="entry">Entry to evaluate</param>
        bool ShouldLog(LogEntry entry);
        /// <summary>
        /// Log the given entry
        /// </summary>
        /// <param name="entry">Entry to log</param>
        void Log(LogEntry entry);
        /// <summary>
        /// Log with formatting args
        /// </summary>
        /// <param name="entry">Log entry</param>
        /// <param name="format">Format that will be applied to logging</param>
        /// <param name="args">Arguments to the format</param>
        void LogFormat(LogEntry entry, string format, params object[] args);
    }
}
