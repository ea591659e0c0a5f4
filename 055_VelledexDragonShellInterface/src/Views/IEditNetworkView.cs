namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for WiFi Edit Network operation view
    /// </summary>
    public interface IEditNetworkView : INetworkView
    {
        /// <summary>
        /// Gets or sets the IP Address.
        /// </summary>
        /// <value>The IP Address.</value>
        string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the IP Address type.
        /// </summary>
        /// <value>The IP Address type.</value>
        IPAddressType IPType { get; set; }

        /// <summary>
        /// Gets or sets the DNS.
        /// </summary>
        /// <value>The DNS.</value>
        string DNS { get; set; }

        /// <summary>
        /// Gets or sets the router.
        /// </summary>
        /// <value>The router.</value>
        string Router { get; set; }

        /// <summary>
        /// Gets or sets the subnet.
        /// </summary>
        /// <value>The subnet.</value>
        string Subnet { get; set; }
    }
}
