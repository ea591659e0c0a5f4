/*
 * Sink contract: it accepts one finished entry per call.
 */
namespace Velledex.Dragon.Utility.Log
{
    interface ILogStorageWriter
    {
        void Write(LogEntry entry);
    }
}
