using System;
using System.Diagnostics;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Logging.Log4Net;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    /// <summary>
    /// DordanorLogger
    /// </summary>
    public class DordanorLogger: IDordanorLogger
    {
        /// <summary>
        /// Sends every message to log4net, prefixed with "DORDANOR [id]" to tie it to one request.
        /// </summary>
        private readonly ILogger _logger = new Log4NetLogger();

        public void LogException(string id, Exception exception)
        {
            // Exceptions whose message carries the "IPS-DORDANOR" marker are logged as errors with the
            // message only; all others are logged as Critical with the full exception text.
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
        /// Logs the message as it is, with no id prefix, at the default level of LogEntry.
        /// </summary>
        public void Log(string message)
        {
            _logger.Log(new LogEntry(message));
        }
    }
}
