namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for Wifi information
    /// </summary>
    public interface IWiFiDetailItem : ITouchListItem
    {
        /// <summary>
        /// Gets the index into the image list for the wireless network status.
        /// </summary>
        /// <value>The index of the image.</value>
        int ImageIndex { get; }

        /// <summary>
        /// Gets a value indicating whether the value is modified by the user.
        /// </summary>
        /// <value>The value modified indictator.</value>
        bool Modified { get; set; }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <value>The small icon.</value>
        System.Drawing.Bitmap SmallIcon { get; }

        /// <summary>
        /// Gets or sets the value of the item.
        /// </summary>
        /// <value>The value.</value>
        object Value { get; set; }
    }
}
