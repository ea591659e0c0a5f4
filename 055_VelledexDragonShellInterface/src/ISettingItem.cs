namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for a setting
    /// </summary>
    public interface ISettingItem : ITouchListItem
    {
        /// <summary>
        /// Gets the name of the Assembly.
        /// </summary>
        /// <value>The name of the Assembly.</value>
        string AssemblyName { get; }
    }
}
