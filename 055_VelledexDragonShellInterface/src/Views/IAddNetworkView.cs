namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for WiFi Add Network operation view
    /// </summary>
    public interface IAddNetworkView : INetworkView
    {
        /// <summary>
        /// Gets or sets the IP security.
        /// </summary>
        /// <value>The IP security.</value>
        IPSecurity IPSecurity { get; set; }
    }
}
