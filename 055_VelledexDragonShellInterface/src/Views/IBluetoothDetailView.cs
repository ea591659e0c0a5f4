namespace Velledex.Dragon.Shell.Interface.Views
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for Bluetooth detail view
    /// </summary>
    public interface IBluetoothDetailView : IDetailView
    {
        /// <summary>
        /// Gets or sets the Bluetooth device.
        /// </summary>
        /// <value>The Bluetooth device.</value>
        List<IBluetoothDetailItem> Device { get; set; }
    }
}
