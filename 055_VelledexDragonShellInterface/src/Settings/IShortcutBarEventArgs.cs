namespace Velledex.Dragon.Shell.Interface.Settings
{
    /// <summary>
    /// Intefrace for a shortcut bar event
    /// </summary>
    public interface IShortcutBarEventArgs
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
    }
}
