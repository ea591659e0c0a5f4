namespace Velledex.Dragon.Logging.Interfaces
{
    /// <summary>
    /// The kind of an event. Only Access, Error and Info are switched on by the registry; the
    /// others are never sent by EventLogger.
    /// </summary>
    public enum EventCategory
    {
        Access,
        Error,
        Info,
        Information = Info,
        Warning,
        Statistic,
        SoftwareCorrectableError
    }
}
