/*
 * Carries one message to an ILogger together with its categories, severity, priority, event ID and
 * extra properties. Every shorter constructor forwards to the six-argument one and fills the gaps
 * from the static defaults. The defaults are read when an entry is built, so changing them affects
 * only entries created afterwards.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.InPlant.Common.Logging.Interfaces
{
    /// <summary>
    /// Entry used to report messages to the logger
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Default severity if not specified
        /// </summary>
        public static TraceEventType DefaultSeverity=TraceEventType.Information;
        /// <summary>
        /// Default priority if not specified
        /// </summary>
        public static int DefaultPriority=1;
        /// <summary>
        /// Default event ID if not specified
        /// </summary>
        public static int DefaultEventId=0;

        /// <summary>
        /// Null categories and properties become empty collections in the full constructor.
        /// </summary>
        public LogEntry(object message, TraceEventType severity) : this(message,null,null,severity){}

        public LogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : this(message, categoriesToLog, null, severity) { }

        /// <summary>
        /// For example, new LogEntry("x") reaches the full constructor with empty categories, null
        /// properties, Information severity, priority 1 and event ID 0, while the defaults are
        /// unchanged.
        /// </summary>
        public LogEntry(object message) : this(message, new List<string>()){}

        public LogEntry(object message, IEnumerable<string> categoriesToLog) : this(message, categoriesToLog, null) { }

        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties) : this(message, categoriesToLog, properties, DefaultSeverity) { }

        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity) : this(message, categoriesToLog, properties, severity, DefaultPriority) { }

        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity, int priority) : this(message, categoriesToLog, properties, severity, priority, DefaultEventId) { }

        public LogEntry(object message, IEnumerable<string> categoriesToLog, IDictionary<string, object> properties, TraceEventType severity, int priority, int eventid)
        {
            Message = message;
            Severity = severity;
            // Copies the caller's categories, so later changes to the passed sequence do not alter
            // the entry; null gives an empty list.
            Categories = categoriesToLog != null ? new List<string>(categoriesToLog) : new List<string>();
            EventId = eventid;
            Priority = priority;
            // Copies the properties in the same way, or uses an empty dictionary on null, so
            // ExtendedProperties is never null.
            ExtendedProperties = properties != null ? new Dictionary<string, object>(properties) : new Dictionary<string, object>();
        }

        public int Priority { get; private set; }

        public TraceEventType Severity { get; private set; }

        public ICollection<string> Categories { get; private set; }

        /// <summary>
        /// Message alone can be reassigned from outside after construction.
        /// </summary>
        public object Message { get; set; }

        public int EventId { get; private set; }

        public IDictionary<string, object> ExtendedProperties { get; private set; }
    }
}
