namespace Velledex.Dragon.Logging.Interfaces
{
    using System;

    /// <summary>
    /// Sends error events with the logger's own source and categories.
    /// </summary>
    public interface IErrorLogger : IEventLogger
    {
        void Log(string message);
        void Log(Exception ex);
    }
}
