/*
 * Writes each entry's text as one line to standard output.
 */
using System;

namespace Velledex.Dragon.Utility.Log
{
    class LogStorageConsole : ILogStorageWriter
    {
        public void Write(LogEntry entry)
        {
            Console.WriteLine(entry.ToString());
        }
    }
}
