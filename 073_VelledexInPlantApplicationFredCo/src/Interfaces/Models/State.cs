namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// State of a file transfer; the names are those of the transfer plug-in's own state, which the
    /// file transfer service maps by name.
    /// </summary>
    public enum State
    {
        Initial,
        InProgress,
        Completed,
        Failed
    }
}
