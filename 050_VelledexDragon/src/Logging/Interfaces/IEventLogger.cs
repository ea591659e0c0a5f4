namespace Velledex.Dragon.Logging.Interfaces
{
    /// <summary>
    /// Sends events to the platform event log.
    /// </summary>
    public interface IEventLogger
    {
        string KeyPath { get; }
        string Source { get; }

        void Log(string source, LogCategory logCategory, EventCategory eventCategory, Priority priority, string message, bool isRecoverable);
    }
}
