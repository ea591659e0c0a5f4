namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// Represents the interface that setting shell launchers must implement
    /// </summary>
    public interface ISettingLauncher : IShellLauncher
    {
        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        TouchListActionType Action { get; }

        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <value>The page.</value>
        IPage Page { get; }
    }
}
