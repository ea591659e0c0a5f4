/*
 * Copies each content item of a request to a platform, one at a time, through the data transfer
 * service that the platform service manager resolves from the container. ProcessAsync casts the
 * general specifier and hands it to ProcessInternalAsync, which stops at the first failed or
 * throwing transfer. It then builds one status from the last message and a success flag. After
 * each successful item, progress goes to the caller's reporter as the percentage of items done so
 * far.
 */
using System;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Unity;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	public class TransferContentWorkItem : OrchestratorWorkItemBase
	{
		private TransferProgressResult _progress = new TransferProgressResult();

		public TransferContentWorkItem(
			IUnityContainer container,
			ILogger logger)
			: base(container, logger)
		{
		}

		/// <summary>
		/// A specifier of any other type fails the cast and faults the returned task.
		/// </summary>
		public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(
			OrchestratorWorkItemSpecifierBase specifier,
			object userContext,
			CancellationToken cancellationToken,
			IProgress<OrchestratorProgressInfo> progress)
		{
			return await this
				.ProcessInternalAsync((TransferContentWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
		}

		private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(
			TransferContentWorkItemSpecifier specifier,
			object userContext,
			CancellationToken cancellationToken,
			IProgress<OrchestratorProgressInfo> progress)
		{
			// Stored before the loop so that each finished item can report through the base-class
			// property.
			this.WorkItemProgress = progress;
			cancellationToken.ThrowIfCancellationRequested();

			IPlatformServiceManager platformServiceManager = this
				.Container.Resolve<IPlatformServiceManager>();
			IPlatformDataTransferService sender =
				platformServiceManager.ResolveDataTransferService();

			string interimMessage = "";
			bool flag = true;
			StatusType statusType = StatusType.Successful;

			// An empty array gives a failed status of warning type with this message, because the
			// loop below runs zero times; a null array throws here.
			if (specifier.Contents.Length == 0)
			{
				flag = false;
				interimMessage = "No contents to install.";
				statusType = StatusType.CompletedWithWarnings;
			}

			int total = specifier.Contents.Length;
			int count = 0;

			foreach (var content in specifier.Contents)
			{
				var specifierDts = new DataTransferServiceSpecifier();

				specifierDts.ContentIdentifier = content.Location;
				specifierDts.SourceLocation = null;
				specifierDts.TargetLocation = specifier.PlatformId;
				// Each transfer gets its own id: a new GUID written as 32 hex digits without
				// hyphens.
				specifierDts.TransferId = Guid.NewGuid().ToString("N");
				try
				{
					DataTransferServiceResult resDts = await sender.TransferAsync(
						specifierDts,
						cancellationToken,
                        new Progress<TransferProgressResult>(LdtProgressReporter));

					if (!resDts.IsSuccessful)
					{
						flag = false;
						statusType = StatusType.Successful;
						interimMessage = string.Format("Transfer of {0} failed.", content.Name);
					    if (resDts.ExceptionType != null)
					    {
                            interimMessage = string.Format("Transfer of {0} failed. Error: {1}", content.Name, resDts.ExceptionType);
					    }
					    // Stops at the first failure, so later contents are never tried and the
					    // status describes only this item.
					    break;
					}
					else
					{
						count++;
						// Report the progress.
						if (this.WorkItemProgress != null)
						{
							// Percentage of items done: the 2nd of 3 gives 2 / 3.0 * 100, about
							// 66.7; the double cast keeps integer division from giving 0.
							this.WorkItemProgress.Report(
								new OrchestratorProgressInfo(
									this.ServiceRequestId,
									"TransferContentWorkItem", (count / (double)total)*100));
						}
						// When every transfer succeeds, the final message names only the last
						// content.
						interimMessage = string.Format("Transfer of {0} is successful.", content.Name);

					}


				}
				catch (Exception e)
				{
					flag = false;
					statusType = StatusType.Successful;
					// A thrown exception ends the loop like a failed result does, with the
					// exception's message and stack trace in the status text.
					interimMessage = string.Format("Transfer of {0} failed. Error: {1} {2}", content.Name, e.Message, e.StackTrace);
					break;
				}
			}

			TransferContentWorkItemResult result = new TransferContentWorkItemResult();

			// Message and flag come from the last item processed, or from the empty-array case.
			result.Status = new Status(interimMessage, statusType, flag);

			return result;
		}

        private void LdtProgressReporter(TransferProgressResult progress)
        {
        }
	}
}
