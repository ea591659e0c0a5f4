namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for a time zone
    /// </summary>
    public interface ITimeZoneItem : ITouchListItem
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        int Id { get; }
    }
}
