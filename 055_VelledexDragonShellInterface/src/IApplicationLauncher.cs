namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Represents the interface that application shell launchers must implement
    /// </summary>
    public interface IApplicationLauncher : IShellLauncher
    {
        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        TouchListActionType Action { get; }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <value>The small icon.</value>
        System.Drawing.Bitmap SmallIcon { get; }
    }
}
