using Velledex.Dragon.FileTransferUtility.App.Api.Workflows;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Platforms
{
    using System.ComponentModel;
    
    #region

    #endregion

    /// <summary>
    /// Provides data and operations for platform information.
    /// </summary>
    public interface IPlatformModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Gets the platform identifier.
        /// </summary>
        /// <value>
        /// The platform identifier.
        /// </value>
        string Id { get; }

        /// <summary>
        /// Gets the name of platform.
        /// </summary>
        /// <value>
        /// The name of platform.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the connection status in string representation.
        /// </summary>
        /// <value>
        /// The connection status.
        /// </value>
        string ConnectionStatus { get; }

        /// <summary>
        /// Gets the connection type.
        /// </summary>
        /// <value>
        /// The connection type.
        /// </value>
        string ConnectionType { get; }
        #endregion
    }
}
