/*
 * Admits only entries whose severity equals the configured TraceEventType exactly, so a Warning
 * rule does not also pass Error or Critical entries.
 */
using System.Diagnostics;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class SeverityRule : ILoggingRule
    {
        public SeverityRule(TraceEventType type)
        {
            Type = type;
        }

        public bool ShouldAllow(LogEntry entry)
        {
            return entry.Severity == Type;
        }

        public override string ToString()
        {
            return $"(Severity == {Type})";
        }

        public TraceEventType Type { get; set; }
    }
}
