namespace Velledex.Dragon.Shell.Interface
{
    using System;
    using Velledex.Dragon.Common.Interface;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// Represents the shell application.
    /// </summary>
    public interface IShellApplication : IDragonApplication
    {
        /// <summary>
        /// Occurs when a shell application is launched.
        /// </summary>
        event EventHandler<ShellApplicationLaunchedEventArgs> ShellApplicationLaunched;

        /// <summary>
        /// Gets the home page.
        /// </summary>
        /// <returns>The home page</returns>
        IPage GetHomePage();

        /// <summary>
        /// Gets the home shortcut page.
        /// </summary>
        /// <returns>The home shortcut page</returns>
        IPage GetHomeShortcutPage();
    }
}
