namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for WiFi network view
    /// </summary>
    public interface INetworkView
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }
    }
}
