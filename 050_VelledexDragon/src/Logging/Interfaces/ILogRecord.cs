namespace Velledex.Dragon.Logging.Interfaces
{
    using System;

    /// <summary>
    /// One event as it is sent to the event logging queue.
    /// </summary>
    public interface ILogRecord
    {
        Guid Id { get; }
        string Source { get; set; }
        LogCategory LogCategory { get; }
        EventCategory EventCategory { get; }
        Priority Priority { get; }
        string Message { get; }
        string Timestamp { get; }
    }
}
