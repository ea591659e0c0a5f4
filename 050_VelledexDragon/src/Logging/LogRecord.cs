/*
 * Carries one log entry's fields, and only Source can change after construction, which lets
 * EventLogger's Source setter rewrite its LogHeader in place. Id is a fresh Guid for each record,
 * and Timestamp is the local creation time already formatted as text rather than kept as a
 * DateTime.
 */
namespace Velledex.Dragon.Logging
{
    using System;
    using Velledex.Dragon.Logging.Interfaces;

    public class LogRecord : ILogRecord
    {
        public Guid Id { get; private set; }
        public string Source { get; set; }
        public LogCategory LogCategory { get; private set; }
        public EventCategory EventCategory { get; private set; }
        public Priority Priority { get; private set; }
        public string Message { get; private set; }
        public string Timestamp { get; private set; }

        public LogRecord(string source, LogCategory logCategory, EventCategory eventCategory, Priority priority, string message)
        {
            Id = Guid.NewGuid();

            Source = source;
            LogCategory = logCategory;
            EventCategory = eventCategory;
            Priority = priority;
            Timestamp = DateTime.Now.ToString(EventLogConstants.DateTimeFormat);
            Message = message;
        }
    }
}
