using System;
using System.Diagnostics;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Logging.Log4Net;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    /// <summary>
    /// Writes every message through one log4net-backed logger, prefixing it with "DORDANOR [id]" so
    /// entries from one request can be grouped by id.
    /// </summary>
    public class DordanorLog4Net : IDordanorLogger
    {
        private readonly ILogger _logger = new Log4NetLogger();

        public void LogException(string id, Exception exception)
        {
            // Messages carrying the service's own "IPS-DORDANOR" marker are logged as plain errors with
            // the message only; any other exception is logged as Critical with its full text and
            // stack trace.
            if (exception.Message.DordanorStringContains("IPS-DORDANOR"))
            {
                LogError(id, exception.Message);
                return;
            }
            _logger.Log(new LogEntry($"DORDANOR [{id}] {exception}", TraceEventType.Critical));
        }

        public void LogError(string id, string message)
        {
            _logger.Log(new LogEntry($"DORDANOR [{id}] {message}", TraceEventType.Error));            
        }

        public void LogWarning(string id, string message)
        {
            _logger.Log(new LogEntry($"DORDANOR [{id}] {message}", TraceEventType.Warning));
        }

        public void LogInfo(string id, string message)
        {
            _logger.Log(new LogEntry($"DORDANOR [{id}] {message}", TraceEventType.Information));
        }

        public void LogDebug(string id, string message)
        {
            _logger.Log(new LogEntry($"DORDANOR [{id}] {message}", TraceEventType.Verbose));
        }

        /// <summary>
        /// Logs the message as it is, with no "DORDANOR [id]" prefix and at the default level of
        /// LogEntry.
        /// </summary>
        public void Log(string message)
        {
            _logger.Log(new LogEntry(message));
        }
    }
}
