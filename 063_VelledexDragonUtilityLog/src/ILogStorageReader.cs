/*
 * Reading side of a log store: it counts, fetches and deletes entries whose time lies between two
 * instants.
 */
using System;

namespace Velledex.Dragon.Utility.Log
{
    interface ILogStorageReader
    {
        long GetEntriesCount(DateTime from, DateTime to);

        LogEntry[] GetEntries(DateTime from, DateTime to);

        void RemoveEntries(DateTime from, DateTime to);
    }
}
