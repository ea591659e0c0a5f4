using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Configuration;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	/// <summary>
	/// Asks the content service, with the caller's credentials, for the content meant for a
	/// platform and returns it as transfer objects.
	/// </summary>
	public class DownloadContentWorkItem : OrchestratorWorkItemBase
	{
		public DownloadContentWorkItem(
			IUnityContainer container,
			ILogger logger)
			: base(container, logger)
		{
		}

		/// <summary>
		/// Processes the specified request asynchronously.
		/// </summary>
		/// <param name="specifier">The service specifier.</param>
		/// <param name="userContext">The user context identifying the user origin.</param>
		/// <param name="cancellationToken">The token to cancel the request.</param>
		/// <param name="progress">The action used to report back progress.</param>
		/// <returns>The task item for the specific call.</returns>
		/// <exception cref="System.OperationCanceledException">Raised when the cancellation token is canceled.</exception>
		public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(
			OrchestratorWorkItemSpecifierBase specifier,
			object userContext,
			CancellationToken cancellationToken,
			IProgress<OrchestratorProgressInfo> progress)
		{
			return await this
				.ProcessInternalAsync((DownloadContentWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
		}

		/// <summary>
		/// Internal processing code.
		/// </summary>
		/// <param name="specifier">The service specifier.</param>
		/// <param name="userContext">The user context identifying the user origin.</param>
		/// <param name="cancellationToken">The token to cancel the request.</param>
		/// <param name="progress">The action used to report back progress.</param>
		/// <returns>The task item for the specific call.</returns>
		/// <exception cref="System.OperationCanceledException">Raised when the cancellation token is canceled.</exception>
		private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(
			DownloadContentWorkItemSpecifier specifier,
			object userContext,
			CancellationToken cancellationToken,
			IProgress<OrchestratorProgressInfo> progress)
		{
			// Throws at once if the token is already cancelled.
			await Task.Delay(0, cancellationToken);

			// Stored before the request so progress from the content service can be forwarded
			// through ReportWorkItemProgress.
			this.WorkItemProgress = progress;
			cancellationToken.ThrowIfCancellationRequested();

			// Get the DORDANOR interface from container.
			IDordanorRequestSender dordanorRequestSender = this.Container.Resolve<IDordanorRequestSender>();

			RegistrationInformation registrationInformation
				= OrchestratorMapper.MapContentToRegistrationInformation(specifier.PlatformId, specifier.Content);

			// The result always carries an array, empty when the response has no content.
			var contents = new List<Content>(); // By default an empty content.

			var specifierRequest = new DordanorGetContentRequestSpecifier
			{
				Header =
				new DordanorRequestHeader
				{
					RequestId = Guid.NewGuid(),
					RequestType = DordanorRequestType.GetContent,
					AuthenticationCredentials = OrchestratorMapper
						.MapUserContextToDordanorAuthenticationCredentials(userContext),
					IsResposeRequired = true,
					TimeStamp = DateTime.Now
				},
				Payload = new DordanorGetContentRequestPayload
				{
					InstallBase = registrationInformation,
					TargetLocation = specifier.ContentTargetLocation
				}
			};
			IDordanorRequestSpecifier specifierDordanor = specifierRequest;

			DordanorResponse responseDordanor = await dordanorRequestSender.ProcessRequest(
				specifierDordanor,
				cancellationToken,
				new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

			List<Status> statusMessages = new List<Status>();

			bool isSuccessful = true;

			// Without a status in the response, the result reports an unknown status marked
			// successful.
			Status overallOperationStatus = new Status(null, StatusType.Unknown, true);

			if (responseDordanor.Status != null)
			{
				isSuccessful = responseDordanor.Status.IsSuccessful;
				statusMessages.Add(responseDordanor.Status);

				// The install base and its content list are assumed present whenever a payload is
				// returned.
				if (responseDordanor.Payload != null && responseDordanor.Payload.InstallBase.Contents.Count > 0)
				{
					// Convert the image response into the data transfer objects typed exposed to
					// the console apps which are directly interface facing (thus in DTO).
					contents = OrchestratorMapper
						.MapContentImsToContents(responseDordanor.Payload.InstallBase.Contents);
				}
			}

			if (statusMessages.Count > 0)
			{
				// The overall status wraps the service status and takes its success flag.
				overallOperationStatus = new Status(null, StatusType.Unknown, statusMessages, isSuccessful);
			}


			DownloadContentWorkItemResult result = new DownloadContentWorkItemResult();
			result.Status = overallOperationStatus;
			result.Contents = contents.ToArray();

			return result;
		}

		/// <summary>
		/// Passes the content service's percentage through unchanged, tagged with this request and
		/// work item name.
		/// </summary>
		private void ReportWorkItemProgress(DordanorRequestProgress obj)
		{
			if (this.WorkItemProgress != null)
			{
				this.WorkItemProgress.Report(
					new OrchestratorProgressInfo(
						this.ServiceRequestId,
						"DownloadContentWorkItem",
						obj.PercentCompletedValue));
			}
		}

	}
}
