/*
 * Declares a workflow step that runs asynchronously against a shared context, reports progress,
 * and exposes a contribution value.
 */
using System;
using System.Threading.Tasks;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations
{
    public interface IOperation
    {
        Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress);
        double Contribution { get; }
    }
}
