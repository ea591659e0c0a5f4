namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for a Bluetooth
    /// </summary>
    public interface IBluetoothItem : ITouchListItem
    {
       /// <summary>
        /// Gets the index into the image list for the connected signal status.
        /// </summary>
        /// <value>The index of the image.</value>
        int ImageIndex { get; }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <value>The small icon.</value>
        System.Drawing.Bitmap SmallIcon { get; }
    }
}
