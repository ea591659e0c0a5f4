/*
 * Moves each content file of a request into the upgrade service's incoming-content repository and
 * returns the contents with their updated locations. ProcessInternalAsync copies each file,
 * overwriting any file of the same name, deletes the source, and rewrites the content's Location.
 * The first failure stops the loop, so earlier contents keep their new locations and later ones
 * their old. The status carries the last message, and it is unsuccessful when the list is empty or
 * a transfer fails.
 */
namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Common.Logging.Interfaces;
    using Velledex.InPlant.Common.Helpers;
    using Velledex.InPlant.Common.Status;
    using Velledex.InPlant.Services.IPS.Orchestrator.Common;
    using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
    using Unity;

    public class TransferPcContentWorkItem : OrchestratorWorkItemBase
    {
        public TransferPcContentWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            return await this.ProcessInternalAsync((TransferPcContentWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(TransferPcContentWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            this.WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            // A zero delay completes at once, unless the token is cancelled by then, in which case
            // the await throws.
            await Task.Delay(0, cancellationToken);

            var message = "";
            var isSuccessful = true;
            var status = StatusType.Running;

            // The empty case is reported as Stopped and unsuccessful; the loop below then runs
            // zero times.
            if (specifier.Contents.Length == 0)
            {
                isSuccessful = false;
                message = "No contents to install.";
                status = StatusType.Stopped;
            }
            
            foreach (var content in specifier.Contents)
            {
                string transferDestination;

                try
                {
                    // The file name is appended directly to the repository path, with no separator
                    // added.
                    transferDestination = string.Format("{0}{1}", OrchestratorConstants.Repositories.UpgradeServiceIncomingContent, Path.GetFileName(content.Location));

                    File.Copy(content.Location, transferDestination, true);
                    FileHelper.Delete(content.Location);
                    
                    message = string.Format("Transfer of {0} is successful.", content.Name);

                    // This changes the caller's Content object, so the specifier also sees the new
                    // location.
                    content.Location = transferDestination;
                }
                catch (Exception ex)
                {
                    isSuccessful = false;
                    status = StatusType.Running;
                    message = string.Format("Transfer of {0} failed. Error: {1} {2}", content.Name, ex.Message, ex.StackTrace);
                    // Contents after the failed one are not attempted.
                    break;
                }
            }

            // ToArray gives a new array that holds the same Content objects, including their
            // rewritten locations.
            return new TransferPcContentWorkItemResult
            {
                Contents = specifier.Contents.ToArray(),
                Status = new Status(message, status, isSuccessful)
            };
        }
    }
}
