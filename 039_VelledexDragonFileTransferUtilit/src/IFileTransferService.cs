using System.Collections.Generic;
using Velledex.Dragon.FileTransferUtility.App.Api.Platforms;
using Velledex.Dragon.FileTransferUtility.App.Api.Workflows;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;

namespace Velledex.Dragon.FileTransferUtility.App.Api
{
    /// <summary>
    /// Represents a service for file transfer operations.
    /// </summary>
    /// <remarks>
    /// It contains all business-logic for the application.
    /// </remarks>
    public interface IFileTransferService
    {
        #region Interface Members

        /// <summary>
        /// Gets the platforms model.
        /// </summary>
        /// <returns>The platforms model.</returns>
        IPlatformsModel GetPlatformsModel();

        /// <summary>
        /// Gets all available workflows.
        /// </summary>
        /// <returns>All available workflows.</returns>
        IEnumerable<IWorkflowModel> GetWorkflows();

        /// <summary>
        /// Gets all supported profiles.
        /// </summary>
        /// <returns>All supported profiles.</returns>
        IEnumerable<Profile> GetProfiles();

        /// <summary>
        /// Gets the profile by the specified name,
        /// that was registered in the service.
        /// </summary>
        /// <param name="name">The name of profile.</param>
        /// <returns>Profile.</returns>
        Profile GetProfile(string name);

        /// <summary>
        /// Updates the profile in the service.
        /// </summary>
        /// <param name="profile">The profile.</param>
        void UpdateProfile(Profile profile);

        /// <summary>
        /// Gets the workflow by the specified profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <returns>The model of workflow.</returns>
        IWorkflowModel GetWorkflow(Profile profile);

        /// <summary>
        /// Gets the workflow by the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The model of workflow.</returns>
        IWorkflowModel GetWorkflow(string name);

        /// <summary>
        /// Gets the names of all profiles registered in the service, which can be passed to
        /// GetProfile to look one up.
        /// </summary>
        IEnumerable<string> GetProfileNames();

        #endregion
    }
}
