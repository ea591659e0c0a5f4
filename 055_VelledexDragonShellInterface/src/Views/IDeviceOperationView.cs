namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for a device operation view
    /// </summary>
    public interface IDeviceOperationView : IListOperationView, IOperationView
    {
        /// <summary>
        /// Gets or sets a value indicating whether the device is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Displays the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void DisplayMessage(string message);
    }
}
