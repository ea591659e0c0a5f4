namespace Velledex.Dragon.Shell.Interface
{
    using System.Collections.Generic;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// Interface for defining the main form
    /// </summary>
    public interface IMainForm
    {
        /// <summary>
        /// Gets or sets the launchable applications.
        /// </summary>
        /// <value>The launchable applications.</value>
        List<IShellLauncher> LaunchableApplications { get; set; }

        /// <summary>
        /// Gets the page content view.
        /// </summary>
        /// <value>The page content view.</value>
        IPageContent PageContentView { get; }

        /// <summary>
        /// Gets the status bar.
        /// </summary>
        /// <value>The status bar.</value>
        IStatusBar StatusBar { get; }

        /// <summary>
        /// Gets the root frame.
        /// </summary>
        /// <value>The root frame.</value>
        IFrame RootFrame { get; }
    }
}
