/*
 * Builds a three-step workflow by appending the pre-operation, the main operation and the
 * post-operation, in that order, to the inherited Operations list.
 */
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows
{
    public class CommonWorkflow : WorkflowBase
    {
        public CommonWorkflow(PreOperation preOperation, IOperation mainOperation, PostOperation postOperation)
        {
            Operations.Add(preOperation);
            Operations.Add(mainOperation);
            Operations.Add(postOperation);
        }
    }
}
