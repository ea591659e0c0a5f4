/*
 * Rewrites the location of each content item in a work item's specifier to point into a
 * per-platform repository folder, then hands the same items back as a successful result.
 * ProcessAsync casts the base specifier and delegates to ProcessInternalAsync, which resolves the
 * transcriber service from the container and walks the contents. Items are changed in place, so
 * the result's Contents is the very array passed in the specifier. Display and payload images keep
 * their location, but every item is stamped with the target platform id. Progress is reported
 * once, at 100 percent, after the loop.
 */
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using Unity;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class TransformCmsPackageWorkItem : OrchestratorWorkItemBase
    {
        public TransformCmsPackageWorkItem(IUnityContainer container, ILogger logger)
           : base(container, logger)
        {
        }
        /// <summary>
        /// The cast throws InvalidCastException if the specifier is of any other type.
        /// </summary>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            return await ProcessInternalAsync((TransformCmsPackageWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(TransformCmsPackageWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // With an already cancelled token this awaits a cancelled task and throws before any
            // work starts; otherwise it completes at once.
            await Task.Delay(0, cancellationToken);
            // Stored on the instance so the completion report below can reach the caller's
            // handler.
            WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            // retrieve an instance of transcriber service
            var transcriberService = Container.Resolve<ITranscriberService>();

            foreach (var content in specifier.Contents)
            {
                if (content.ContentType != Common.DataTransferObjects.Types.ContentType.DisplayImage &&
                    content.ContentType != Common.DataTransferObjects.Types.ContentType.PayloadImage)
                {
                    // The target directory is IpsContent combined with the platform id, so
                    // PlatformId "P1" gives IpsContent\P1.
                    var revisedContent = transcriberService.Revise(
                        content.Location,
                        System.IO.Path.Combine(OrchestratorConstants.Repositories.IpsContent, specifier.PlatformId));
                    // A null or empty answer from Revise leaves the original location in place.
                    if (!string.IsNullOrEmpty(revisedContent))
                    {
                        content.Location = revisedContent;
                    }
                }
                content.TargetedPlatformId = specifier.PlatformId;
            }

            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "TransformCmsPackageWorkItem", 100));
            }

            // Status is always Success here; failures only surface as exceptions.
            var result = new TransformCmsPackageWorkItemResult()
            {
                Status = new Common.Status.Status(null, Common.Status.StatusType.Success, true),
                Contents = specifier.Contents
            };

            return result;
        }
    }

    public class TransformCmsPackageWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Common.DataTransferObjects.Content[] Contents { get; set; }
    }

    public class TransformCmsPackageWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string PlatformId { get; set; }       
        public Common.DataTransferObjects.Content[] Contents { get; set; }
    }
}
