/*
 * Sends each entry's text as one line to the System.Diagnostics trace listeners.
 */
using System.Diagnostics;

namespace Velledex.Dragon.Utility.Log
{
    class LogStorageTrace : ILogStorageWriter
    {
        public void Write(LogEntry entry)
        {
            Trace.WriteLine(entry.ToString());
        }
    }
}
