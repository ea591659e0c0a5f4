namespace Velledex.Dragon.Shell.Interface.Views
{
    using System.Collections.Generic;
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// The Interface for the Home View
    /// </summary>
    public interface IHomeView
    {
        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        IDictionary<string, object> DataSource { get; }

        /// <summary>
        /// Gets or sets the page launchable applications.
        /// </summary>
        /// <value>
        /// The page launchable applications.
        /// </value>
        List<IHomeLauncher> PageLaunchableApplications { get; set; }
    }
}
