namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    /// <summary>
    /// Interface for logging methods.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Allows the logger to determine if it should log the message
        /// </summary>
        /// <param name="entry">The log entry.</param>
        /// <returns>True if the logger should log this messages; otherwise false</returns>
        bool ShouldLog(LogEntry entry);

        /// <summary>
        /// Interface method that receives an <paramref name="entry"/>
        /// to be logged.
        /// </summary>
        /// <param name="entry">Log entry to be logged.</param>
        void Log(LogEntry entry);

        /// <summary>
        /// Formats a message and then logs it.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">The args.</param>
        void LogFormat(LogEntry entry, string format, params object[] args);
    }
}
