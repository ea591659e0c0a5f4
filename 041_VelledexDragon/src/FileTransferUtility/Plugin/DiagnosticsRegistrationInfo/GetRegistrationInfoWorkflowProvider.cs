/*
 * Connects the registration operation to the shared workflow. The base provider passes a platform
 * service manager to GetMainOperation, and the registration service resolved from it goes to the
 * operation's constructor, which throws on null.
 */
namespace Velledex.Dragon.FileTransferUtility.Plugin.DiagnosticsRegistrationInfo
{
    using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
    using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
    using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;

    public class GetRegistrationInfoWorkflowProvider : CommonWorkflowProvider
    {
        #region Protected Overridden Methods

        protected override IOperation GetMainOperation(IPlatformServiceManager psm)
        {
            return new GetRegistrationInfoOperation(psm.ResolvePlatformRegistrationService());
        }

        #endregion Protected Overridden Methods
    }
}
