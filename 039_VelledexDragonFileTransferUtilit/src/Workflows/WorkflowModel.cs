/*
 * Adapts one plugin workflow and one profile into the IWorkflowModel the application sees,
 * forwarding every run and cancel to the WorkflowRunner given at construction. The runner supplies
 * logging, progress and cancellation, and this class only picks the arguments it passes.
 */
using System;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.App.Api.Platforms;
using Velledex.Dragon.FileTransferUtility.App.Api.Workflows;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Workflows
{
    internal sealed class WorkflowModel : IWorkflowModel
    {
        #region Fields

        private readonly Profile _profile;
        private readonly WorkflowRunner _runner;
        private readonly WorkflowBase _workflow;

        #endregion

        #region Contructors

        public WorkflowModel(WorkflowRunner runner, WorkflowBase workflow, Profile profile)
        {
            if (runner == null)
                throw new ArgumentNullException("runner");
            if (workflow == null)
                throw new ArgumentNullException("workflow");
            if (profile == null)
                throw new ArgumentNullException("profile");

            _runner = runner;
            _workflow = workflow;
            _profile = profile;
        }

        #endregion

        #region IWorkflowModel Implementation

        public string Name
        {
            // The display name comes from the profile, not from the workflow.
            get { return _profile.ProfileUserFriendlyName; }
        }

        public async Task<WorkflowResult> RunAsync(string platformId)
        {
            // A bare id is turned into a Platform by passing the same string for both constructor
            // arguments.
            return await _runner.RunWorkflowAsync(
                _workflow,
                _profile,
                new Platform(platformId, platformId));
        }

        public async Task<WorkflowResult> RunAsync(IPlatformModel platformId)
        {
            // An explicit reference cast: an IPlatformModel that is not a Platform throws
            // InvalidCastException, and null passes through as null.
            return await _runner.RunWorkflowAsync(
                _workflow, 
                _profile, 
                (Platform) platformId);
        }

        public void Cancel()
        {
            // Cancels whichever run the runner started last, not necessarily one started through
            // this model.
            _runner.Cancel();
        }

        #endregion
    }
}
