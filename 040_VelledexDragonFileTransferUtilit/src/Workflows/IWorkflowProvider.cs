/*
 * Declares a factory that returns the workflow to run for a given profile and platform service
 * manager.
 */
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows
{
    public interface IWorkflowProvider
    {
        WorkflowBase GetWorkflow(Profile profile, IPlatformServiceManager psm);
    }
}
