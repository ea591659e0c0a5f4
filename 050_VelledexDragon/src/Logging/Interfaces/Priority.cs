namespace Velledex.Dragon.Logging.Interfaces
{
    /// <summary>
    /// The priority an event is queued with.
    /// </summary>
    public enum Priority
    {
        Low,
        Normal,
        Medium = Normal,
        High
    }
}
