namespace Velledex.Dragon.Shell.Interface
{
    using System.Collections.Generic;
    using Velledex.Dragon.Navigation.Interface;

    /// <summary>
    /// Represents the Foreground Task Manager that manages the home applications.
    /// </summary>
    public interface IForegroundTaskManager : ITaskManager
    {
        /// <summary>
        /// Gets the shell applications.
        /// </summary>
        /// <returns>A list of shell applications</returns>
        List<IShellLauncher> GetShellApplications();

        /// <summary>
        /// Starts the interface.
        /// </summary>
        /// <param name="service">The service.</param>
        void Start(INavigationService service);
    }
}
