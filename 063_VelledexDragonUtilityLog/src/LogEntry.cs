/*
 * Carries one log record. ToString renders it tab-separated, e.g. ThreadId 26 as [TID:0x1A],
 * followed by the level name, short date, long time and message, with date and time in the current
 * culture.
 */
using System;

namespace Velledex.Dragon.Utility.Log
{
    class LogEntry
    {
        public int ThreadId { get; set; }
        public DateTime TimeStamp { get; set; }
        public Level Level { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return string.Format("[TID:0x{0}]\t{1}\t{2}\t{3}\t{4}",
                ThreadId.ToString("X"),
                Level,
                TimeStamp.ToShortDateString(),
                TimeStamp.ToLongTimeString(),
                Message);
        }
    }
}
