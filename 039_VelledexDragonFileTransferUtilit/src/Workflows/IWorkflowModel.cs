using Velledex.Dragon.FileTransferUtility.App.Api.Platforms;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Workflows
{
    using System.Threading.Tasks;

    #region

    

    #endregion

    /// <summary>
    /// Represents a workflow.
    /// </summary>
    public interface IWorkflowModel
    {
        /// <summary>
        /// Gets the name of workflow.
        /// </summary>
        /// <value>
        /// The name of workflow.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Runs the workflow with specified profile for specified platform.
        /// </summary>
        /// <param name="platformId">The platform identifier.</param>
        /// <returns>The result of workflow running.</returns>
        Task<WorkflowResult> RunAsync(string platformId);

        /// <summary>
        /// Runs the workflow with specified profile for specified platform.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <returns>The result of workflow running.</returns>
        Task<WorkflowResult> RunAsync(IPlatformModel platform);

        /// <summary>
        /// Cancels the workflows.
        /// </summary>
        void Cancel();
    }
}
