namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for a App PanelView
    /// </summary>
    public interface IAppPanelView
    {
        /// <summary>
        /// Gets the name of the app.
        /// </summary>
        /// <value>The name of the app.</value>
        string AppName { get; }

        /// <summary>
        /// Gets the app icon.
        /// </summary>
        /// <value>The app icon.</value>
        System.Drawing.Bitmap AppIcon { get; }

        /// <summary>
        /// Gets the process ID of the app.
        /// </summary>
        /// <value>The process ID of the app.</value>
        int AppProcessId { get; }
    }
}
