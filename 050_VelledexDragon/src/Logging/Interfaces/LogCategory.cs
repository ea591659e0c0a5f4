namespace Velledex.Dragon.Logging.Interfaces
{
    /// <summary>
    /// The area an event belongs to.
    /// </summary>
    public enum LogCategory
    {
        None,
        Standard,
        Production,
        Data
    }
}
