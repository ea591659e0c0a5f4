/*
 * Reports contents that were removed from a platform as uninstalled, and returns the outcome as a
 * work item result. ProcessAsync casts the generic specifier and hands it to ProcessInternalAsync.
 * That method takes the specifier's contents whose status is Removed and wraps them in
 * registration information keyed by the platform id. It sends them in a DeleteCMSContent request
 * through an IDordanorRequestSender resolved from the container. The sender's progress reaches the
 * orchestrator's progress sink through the WorkItemProgress field, which is stored before the
 * request is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	/// <summary>
	/// SubmitUninstallStatusWorkItem sends the removal status of contents of a platform to the CMS.
	/// </summary>
	public class SubmitUninstallStatusWorkItem : OrchestratorWorkItemBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SubmitUninstallStatusWorkItem"/> class.
		/// </summary>
		/// <param name="container">The unity container.</param>
		/// <param name="logger">The logger.</param>
		public SubmitUninstallStatusWorkItem(IUnityContainer container, ILogger logger)
			: base(container, logger)
		{
		}

		/// <summary>
		/// Processes the specified specifier.
		/// </summary>
		/// <param name="specifier">The specifier.</param>
		/// <param name="userContext">The user context.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="progress">The progress.</param>
		/// <returns>The work item result.</returns>
		public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
		{
			// The cast throws InvalidCastException when a specifier of another type is passed.
			return await this.ProcessInternalAsync((SubmitUninstallStatusWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
		}

		/// <summary>
		/// Processes the internal asynchronous.
		/// </summary>
		/// <param name="specifier">The specifier.</param>
		/// <param name="userContext">The user context.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="progress">The progress.</param>
		/// <returns>The work item result.</returns>
		private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(SubmitUninstallStatusWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
		{
			// A zero delay completes at once unless the token is already cancelled, in which case
			// the awaited task is cancelled and the method stops here.
			await Task.Delay(0, cancellationToken);

			// Stored so that ReportWorkItemProgress, called back by the sender, can reach the
			// caller's progress; it must be set before the request at the send step.
			this.WorkItemProgress = progress;

			cancellationToken.ThrowIfCancellationRequested();

			List<Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content> contents = new List<Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content>();
			/*********************************************************
			 * send content removal status to CMS
			 *********************************************************/
			IDordanorRequestSender sender = this.Container.Resolve<IDordanorRequestSender>();

			// Only Removed entries are reported; for example, three contents of which two are
			// Removed give two request entries.
			List<Content> removedContents = specifier.Contents.Where(x => x.ContentStatus == ContentStatus.Removed).ToList();

			foreach (var removedContent in removedContents)
			{
				// Both Id and AppId take the removed content's Id; duplicates are kept here,
				// unlike in the result's ContentIds.
				contents.Add(new Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content()
					{
						Id = removedContent.Id,
						AppId = removedContent.Id,
						Version = removedContent.Version
					});
			}

			// The platform id serves as both the system id and the platform serial number.
			RegistrationInformation registrationInformation = new RegistrationInformation()
			{
				SystemId = specifier.PlatformId,
				PlatformInformation = new PlatformInformation() { SerialNumber = specifier.PlatformId },
				Contents = contents,
			};

			// Every entry is marked with the integer value of Uninstalled; with no removed
			// contents the list stays empty and the request is still sent.
			registrationInformation.Contents.ForEach(cs => cs.ContentStatus = (int)ContentStatus.Uninstalled);

			// Each request gets a fresh GUID and a local-time stamp, and it carries credentials
			// mapped from the user context.
			DordanorContentdeliveryStatusRequestSpecifier requestSpecifier = new DordanorContentdeliveryStatusRequestSpecifier()
			{
				Header = new DordanorRequestHeader()
				{
					RequestId = Guid.NewGuid(),
					RequestType = DordanorRequestType.DeleteCMSContent,
					AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
					IsResposeRequired = true,
					TimeStamp = DateTime.Now,
				},
				Payload = new DordanorContentdeliveryStatusRequestPayload()
				{
					InstallBase = registrationInformation,
				},
				ContentDeliveryStatusType = DordanorContentDeliveryStatusTypes.AddContent
			};

			DordanorResponse response = await sender.ProcessRequest(requestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

			// Success is the default and is replaced only when the response carries a status that
			// is explicitly unsuccessful; a null status counts as success.
			Velledex.InPlant.Common.Status.Status status = new Velledex.InPlant.Common.Status.Status(null, StatusType.Success, true);

			if (response.Status != null && response.Status.IsSuccessful == false)
			{
				status = response.Status;
			}

			// ContentIds are recomputed from the specifier and made distinct; for example, removed
			// ids A, A, B give [A, B]. RegistrationFile is left unset.
			SubmitUninstallStatusWorkItemResult result = new SubmitUninstallStatusWorkItemResult()
			{
				Status = status,
				PlatformId = specifier.PlatformId,
				ContentIds = specifier.Contents.Where(c => c.ContentStatus == ContentStatus.Removed).Select(x => x.Id).Distinct().ToArray()
			};

			return result;
		}

		/// <summary>
		/// Reports the work item progress.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void ReportWorkItemProgress(DordanorRequestProgress obj)
		{
			// Without a progress sink, sender progress is dropped.
			if (this.WorkItemProgress != null)
			{
				// Forwards the sender's percent completed, tagged with the service request id and
				// a fixed label.
				this.WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "SubmitPlatformRegistrationFileWorkItem", obj.PercentCompletedValue));
			}
		}
	}
}
