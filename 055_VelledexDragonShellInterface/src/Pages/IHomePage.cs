namespace Velledex.Dragon.Shell.Interface.Pages
{
    using System.Collections.Generic;

    /// <summary>
    /// The interface for the Home Page
    /// </summary>
    public interface IHomePage
    {
        /// <summary>
        /// Gets or sets the page launchable applications.
        /// </summary>
        /// <value>
        /// The page launchable applications.
        /// </value>
        List<IHomeLauncher> PageLaunchableApplications { get; set; }
    }
}
