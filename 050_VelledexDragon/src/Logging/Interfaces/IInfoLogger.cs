namespace Velledex.Dragon.Logging.Interfaces
{
    /// <summary>
    /// Sends info events with the logger's own source and categories.
    /// </summary>
    public interface IInfoLogger : IEventLogger
    {
        void Log(string message);
    }
}
