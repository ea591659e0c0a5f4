namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// interface to define the bluetooth connection track
    /// </summary>
    public interface IBluetoothConnection
    {
        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        string DeviceName { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IBluetoothConnection"/> is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        bool Connected { get; }
    }
}
