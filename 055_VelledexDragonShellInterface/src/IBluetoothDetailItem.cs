namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for bluetooth information
    /// </summary>
    public interface IBluetoothDetailItem : ITouchListItem
    {
        /// <summary>
        /// Gets the index into the image list for the Bluetooth.
        /// </summary>
        /// <value>The index of the image.</value>
        int ImageIndex { get; }

        /// <summary>
        /// Gets a value indicating whether the value is modified by the user.
        /// </summary>
        /// <value>The value modified indictator.</value>
        bool Modified { get; }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <value>The small icon.</value>
        System.Drawing.Bitmap SmallIcon { get; }

        /// <summary>
        /// Gets the value of the item.
        /// </summary>
        /// <value>The value.</value>
        object Value { get; }
    }
}
