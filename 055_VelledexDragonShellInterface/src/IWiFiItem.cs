namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for a WiFi
    /// </summary>
    public interface IWiFiItem : ITouchListItem
    {
        /// <summary>
        /// Gets the index into the image list for the connected signal status.
        /// </summary>
        /// <value>The index of the image.</value>
        int ConnectedImageIndex { get; }

        /// <summary>
        /// Gets the index into the image list for the wireless network signal status.
        /// </summary>
        /// <value>The index of the image.</value>
        int SignalImageIndex { get; }
    }
}
