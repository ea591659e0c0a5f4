using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    /// <summary>
    /// A simple <see cref="LogEntry"/> class that can be serialized as desired.
    /// </summary>
    public class LogEntry
    {
        #region Fields

        /// <summary>
        /// The default <see cref="TraceEventType"/> value <see cref="TraceEventType.Information"/>
        /// </summary>
        public static TraceEventType DefaultSeverity = TraceEventType.Information;

        /// <summary>
        /// The default priority value
        /// </summary>
        public static int DefaultPriority = 1;

        /// <summary>
        /// The default event ID value
        /// </summary>
        public static int DefaultEventId = default(int);

        #endregion Fields

        #region Ctors

        /// <summary>
        /// Create a LogEntry class with the given message.
        /// </summary>
        public LogEntry(object message, TraceEventType severity)
            : this(message, default(IEnumerable<string>), default(IDictionary<string, object>), severity)
        {
        }

        /// <summary>
        /// Create a LogEntry class with the given message and categories.
        /// </summary>
        public LogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : this(message, categoriesToLog, default(IDictionary<string, object>), severity)
        {
        }

        /// <summary>
        /// Create a LogEntry class with just a message
        /// </summary>
        public LogEntry(object message)
            : this(message, new List<string>())
        {
        }

        /// <summary>
        /// Create a LogEntry class with just a message and categories.
        /// </summary>
        public LogEntry(object message, IEnumerable<string> categoriesToLog)
            : this(message, categoriesToLog, default(IDictionary<string, object>))
        {
        }

        /// <summary>
        /// Create a LogEntry class with a given message, log categories, and
        /// extended properties.
        /// </summary>
        public LogEntry(object message, IEnumerable<string> categoriesToLog,
            IDictionary<string, object> properties)
            : this(message, categoriesToLog, properties, DefaultSeverity)
        {
        }

        /// <summary>
        /// Creates a LogEntry class with a given message, log categories, extended properties,
        /// and <see cref="TraceEventType"/>.
        /// </summary>
        public LogEntry(object message,
            IEnumerable<string> categoriesToLog,
            IDictionary<string, object> properties,
            TraceEventType severity)
            : this(message, categoriesToLog, properties, severity, DefaultPriority)
        {
        }

        /// <summary>
        /// Create a LogEntry class with the given parameters.
        /// </summary>
        public LogEntry(object message, IEnumerable<string> categoriesToLog,
            IDictionary<string, object> properties,
            TraceEventType severity,
            int priority)
            : this(message, categoriesToLog, properties, severity, priority, DefaultEventId)
        {
        }

        /// <summary>
        /// Create a LogEntry class with the given parameters.
        /// </summary>
        public LogEntry(object message, IEnumerable<string> categoriesToLog,
            IDictionary<string, object> properties,
            TraceEventType severity,
            int priority,
            int eventid)
        {
            // Message is stored as passed, with no null check, and is the only member that can be
            // reassigned after construction.
            Message = message;
            // Severity is not validated, so any TraceEventType value, including combinations cast
            // from an int, is kept as given.
            Severity = severity;
            // Categories are copied into a new list, so later changes to the caller's sequence do
            // not reach this entry. Null gives an empty list, so Categories is never null.
            // Duplicates and order are kept.
            Categories = categoriesToLog != null
                ? new List<string>(categoriesToLog) : new List<string>();
            // Every shorter constructor chains down to this one. A call with only a message ends
            // up with Information severity, priority 1, event id 0, and empty categories and
            // properties.
            EventId = eventid;
            // Priority has no range check. Negative or zero values are stored unchanged.
            Priority = priority;
            // The copy is shallow. The dictionary is new, so adding or removing keys on either
            // side does not affect the other, but values that are reference types stay shared with
            // the caller. Null gives an empty dictionary, so ExtendedProperties is never null.
            ExtendedProperties = properties != null
                    ? new Dictionary<string, object>(properties)
                    : new Dictionary<string, object>();
        }

        #endregion Ctors

        #region Properties

        /// <summary>
        /// Gets the priority of the message being logged.
        /// </summary>
        /// <value>The priority of the <see cref="LogEntry"/>.</value>
        public int Priority { get; private set; }

        /// <summary>
        /// Gets the severity of the <see cref="TraceEventType"/>.
        /// </summary>
        /// <value>The severity of the log entry.</value>
        public TraceEventType Severity { get; private set; }

        /// <summary>
        /// Gets all of the categories that this message will be logged to.
        /// </summary>
        /// <value>
        /// The collection of categories this message is logged to.
        /// </value>
        public ICollection<string> Categories { get; private set; }

        /// <summary>
        /// Gets or sets the message to be logged.
        /// </summary>
        /// <value>
        /// The message to be logged.
        /// </value>
        /// <remarks>
        /// Note: This object must be serializable.
        /// </remarks>
        public Object Message { get; set; }

        /// <summary>
        /// Represents the application specific event id associated with the log entry.
        /// </summary>
        /// <returns>
        /// Returns an application specific event id associated with the log entry.
        /// </returns>
        public int EventId { get; private set; }

        /// <summary>
        /// An ExtendedProperties dictionary that is available for custom log entry information
        /// to be passed if desired. The dictionary is a collection of key-value pairs that
        /// represents additional information to be logged as a part of the LogEntry.
        /// </summary>
        /// <value>
        /// An IDictionary used to pass additional log information not included in LogEntry.
        /// </value>
        public IDictionary<string, object> ExtendedProperties { get; private set; }

        #endregion Properties
    }
}
