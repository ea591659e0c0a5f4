namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Represents a WiFi connection
    /// </summary>
    public interface IWiFiConnection
    {
        /// <summary>
        /// Gets or sets the name of the network.
        /// </summary>
        /// <value>
        /// The name of the network.
        /// </value>
       string NetworkName { get; set; }

        /// <summary>
        /// Gets or sets the connection.
        /// </summary>
        /// <value>
        /// The connection.
        /// </value>
        NetworkType Connection { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IWiFiConnection"/> is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        bool Connected { get; }

        /// <summary>
        /// Gets or sets the security.
        /// </summary>
        /// <value>
        /// The security.
        /// </value>               
        SecurityType Security { get; set; }

        /// <summary>
        /// Gets or sets the security key.
        /// </summary>
        /// <value>
        /// The security key.
        /// </value>
        string SecurityKey { get; set; }

        /// <summary>
        /// Gets or sets the encryption.
        /// </summary>
        /// <value>
        /// The encryption.
        /// </value>        
        EncryptionType Encryption { get; set; }

        /// <summary>
        /// Gets the signal strength.
        /// </summary>
        /// <value>The signal strength.</value>
        uint SignalStrength { get; }
    }
}
