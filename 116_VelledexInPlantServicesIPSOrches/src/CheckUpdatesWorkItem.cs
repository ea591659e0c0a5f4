using AutoMapper;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
  /// <summary>
  /// Checks updates for each registration file in a single pass, filters firmware bundles against
  /// the swappable parts, and returns the remaining unique offers together with one combined
  /// status.
  /// </summary>
  public class CheckUpdatesWorkItem : OrchestratorWorkItemBase
  {
    public CheckUpdatesWorkItem(IUnityContainer container, ILogger logger)
      : base( container, logger )
    {
    }

    #region IOrchestratorWorkItem implmentation

    public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
    {
      // The cast throws InvalidCastException if the caller passes any other specifier type.
      return await ProcessInternalAsync( (CheckUpdatesWorkItemSpecifier)specifier, userContext, cancellationToken, progress );
    }

    #endregion IOrchestratorWorkItem implmentation

    /// <summary>
    /// With no registration files, the result holds an empty contents array and a status built from
    /// an empty status list.
    /// </summary>
    private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(CheckUpdatesWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
    {

          // Awaiting a zero delay with the token checks for cancellation before any setup work is
          // done.
          await Task.Delay( 0, cancellationToken );

          // Stored before any request is sent so ReportWorkItemProgress can forward progress from
          // every request.
          WorkItemProgress = progress;

          cancellationToken.ThrowIfCancellationRequested();

          #region Check the updates for the registration files related to the request.

          IDordanorRequestSender requestSender = Container.Resolve<IDordanorRequestSender>();

          // The final list of contents.
          List<Content> contents = new List<Content>();

          // Initialize the final results' status.
          Common.Status.Status overallStatus = new Common.Status.Status( null, StatusType.Information, true );

          // Get the list of identified serial numbers and their corresponding registration information.
          IQueryable<RegistrationFile> registrationFiles = specifier.RegistrationFiles.ToList().AsQueryable();

          // Initialize a message template for the overall final status.
          string statusMessage = string.Empty;

          // Collect the statuses of the operation per serial number.
          List<Common.Status.Status> statuses = new List<Common.Status.Status>();

          // Are there registrations files?
          if ( registrationFiles.Any() )
          {
            // Store the registration files back as an array.
            specifier.RegistrationFiles = registrationFiles.ToArray();

            // To hold all the content retrieval tasks.
            List<Task<DordanorResponse>> tasks = new List<Task<DordanorResponse>>();

            foreach ( RegistrationFile registrationFile in specifier.RegistrationFiles )
            {
              // Get the IMS payload: initial or updated registration information.
              RegistrationInformation installBase = OrchestratorMapper.MapRegistrationFileToRegistrationInformation( registrationFile );

              // Is there something to query?
              if ( installBase.Contents.Count > 0 )
              {
                // Each request gets its own new RequestId and carries credentials mapped from the
                // caller's user context.
                IDordanorRequestSpecifier dordanorRequestSpecifier = new DordanorCheckUpdatesRequestSpecifier
                {
                  Header = new DordanorRequestHeader
                  {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.CheckUpdate,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials( userContext ),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                  },
                  Payload = new DordanorCheckUpdatesRequestPayload
                  {
                    InstallBase = installBase
                  }
                };

                // Requests start here and run concurrently. Registration files with no contents
                // send nothing and add no status.
                tasks.Add( requestSender.ProcessRequest( dordanorRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>( ReportWorkItemProgress ) ) );
              }
            }

            // Wait for all the tasks to complete.
            await Task.WhenAll( tasks.ToArray() ).ConfigureAwait( false );

            // Aggregate the exceptions.
            Int32 exceptionCount = 0;
            foreach ( Task<DordanorResponse> t in tasks )
            {
              if ( t.IsCompleted )
              {
                DordanorResponse ret = t.Result;

                // The response was not successful.
                if ( !ret.Status.IsSuccessful )
                {
                  // A failed device still contributes its status. The count only decides whether
                  // the overall message reports a partial failure.
                  exceptionCount++;
                  statuses.Add( ret.Status );
                }
                else
                {
                  // Add the successful operation statuses.
                  statuses.Add( ret.Status );

                  // Were there are any contents received?
                  if ( ret.Payload != null )
                  {
                    // Without a parent Id, offers are targeted at the device's own serial number
                    // taken from the response.
                    string serialNumber = ret.Payload.InstallBase.PlatformInformation.SerialNumber;

                    // Check if the registered platform is the one being targeted.
                    var parentPlatformId = specifier.RegistrationFiles
                        .Where( x => x.SystemAttributes.SerialNumber == ret.Payload.InstallBase.PlatformInformation.SerialNumber )
                        .Select( y => y.SystemAttributes.ParentPlatformId )
                        .FirstOrDefault();

                    // A device registered under a parent platform has its offers targeted at the
                    // parent's Id, so the firmware filter below only compares them against the
                    // registration file whose serial number equals that Id.
                    if ( !string.IsNullOrEmpty( parentPlatformId ) )
                    {
                      serialNumber = parentPlatformId;
                    }

                    // Map the received IMS to targeted contents and add them directly.
                    var newContents = OrchestratorMapper.MapContentImsToTargetedContents( ret.Payload.InstallBase.Contents, serialNumber );
                    // Contents from different devices are appended without checks here; duplicates
                    // are removed only when the result is built.
                    contents.AddRange( newContents );
                  }
                }
              }
            }

            // Let the overall status's message reflect the result of the operation.
            statusMessage = ( exceptionCount > 0 )
                            ? "Failed to get updates for some serial numbers."
                            : string.Empty;
          }

          // Create a overall final status.
          overallStatus = new Common.Status.Status( statusMessage, StatusType.Information, statuses, true );

          #endregion Check the updates for the registration files related to the request.

          #region Filter checks updates WorkItem specific content criteria

          // Filter out the unwanted checked updates.
          // FW compatibility.
          foreach ( var registrationFile in registrationFiles )
          {
            // The ToList copy lets the loops below remove entries from contents while still
            // iterating this snapshot; filtering contents directly would throw on modification
            // during enumeration.
            var fwContents = contents.Where( x => x.ContentType == ContentType.FirmwareBundle && x.TargetedPlatformId.Equals( registrationFile.SystemAttributes.SerialNumber ) ).ToList();

            // A registration file without swappables keeps every firmware bundle targeted at it.
            if ( registrationFile.Swappables != null )
            {
              foreach ( var swappable in registrationFile.Swappables )
              {
                foreach ( var fwApp in fwContents )
                {
                  // App Id and Major.Minor then Patch remaining
                  bool matchingApp = swappable.Applications.Any( swapApp => swapApp.Id == fwApp.Id && swapApp.Version.GetVersionMajorMinor() == fwApp.Version.GetVersionMajorMinor() );

                  if ( matchingApp )
                  {
                    // A bundle whose Id and major.minor match an application on the swappable
                    // counts as already installed, whatever the patch. For example, 2.4.1 offered
                    // against an installed 2.4.7 is dropped.
                    contents.Remove( fwApp );
                  }
                  else
                  {
                    var swapAppIds = swappable.Applications.Select( ids => ids.Id );
                    if ( swapAppIds.All( x => x != fwApp.Id ) )
                    {
                      contents.Remove( fwApp );
                    }
                  }
                }
              }
            }
          }

          #endregion

          // Duplicates share platform, Id, Version and ContentType. Two identical offers for the
          // same device collapse into one, keeping the first. An offer with the same Id but a
          // different ContentType stays separate.
          CheckUpdatesWorkItemResult result = new CheckUpdatesWorkItemResult();

          // Attached the operation status to the result.
          result.Status = overallStatus;

          // Neat solution, removes all duplicates without too much fuss.
          // Is contentType really needed as a key?  Yes, Id can be the same for a cms package and plugin.
          result.Contents = contents.GroupBy(
            x => new { x.TargetedPlatformId, x.Id, x.Version, x.ContentType })
            .Select( s => s.First() ).ToArray();

          return result;
    }

    /// <summary>
    /// Forwards each request's percentage unchanged, so with several concurrent requests the
    /// reported value can move backwards between reports.
    /// </summary>
    private void ReportWorkItemProgress(DordanorRequestProgress obj)
    {
      if ( WorkItemProgress != null )
      {
        this.WorkItemProgress.Report( new OrchestratorProgressInfo( ServiceRequestId, "CheckUpdatesWorkItem", obj.PercentCompletedValue ) );
      }
    }
  }

  public class CheckUpdatesWorkItemResult : OrchestratorWorkItemResultBase
  {
    #region Properties

    public Content[] Contents { get; set; }

    #endregion Properties
  }

  /// <summary>
  /// RegistrationFiles drives the work item and is replaced with an array copy during processing.
  /// </summary>
  public class CheckUpdatesWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
  {
    public RegistrationFile RegistrationFile { get; set; }
    public RegistrationFile[] RegistrationFiles { get; set; }
    public bool CheckLicense { get; set; }
  }
}
