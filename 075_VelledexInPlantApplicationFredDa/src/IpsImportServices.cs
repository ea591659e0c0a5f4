/*
 * Asks an orchestrator to check content repositories and reshapes the content lists it returns.
 * DistributeUntargettedContents checks a source location, removes entries marked "NotTargeted",
 * and adds one copy of each for every enrolled platform except the local machine, or only for a
 * platform given by the caller. ImportContentsToIps copies content files into a per-platform
 * folder, runs the same check for that platform, and drops DordanorUpdateIdentification entries.
 * Both methods resolve platform ids to serial numbers first. They log any exception instead of
 * throwing and return the list as it stood when the failure happened.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Types = Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;

using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Logging;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using Velledex.InPlant.Services.IPS.EnrollmentService.Mock;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using ILogger = DataAccessServices.Interfaces.ILogger;

    public class IpsImportServices
    {
        /// <summary>
        /// Built here rather than injected, so the platform list used when no target platform is
        /// given always comes from this instance.
        /// </summary>
        private readonly IEnrollmentService _enrollmentService = new FileEnrollmentService(new Velledex.InPlant.Common.Logging.Log4Net.Log4NetLogger());
        private readonly ISettings _appSettings = new AppConfigSettings(Configuration.Application);
        /// <summary>
        /// One lock per instance: it orders file checks and copies between concurrent imports on
        /// this object only, not across instances.
        /// </summary>
        private readonly object _fileLock = new object();
        private ILogger _logger;
        /// <summary>
        /// Replaced on every DistributeUntargettedContents call whose result is non-empty, and kept
        /// after the call, so concurrent calls on one instance share it.
        /// </summary>
        private List<IContent> _unTargetedContents;
        private IOrchestratorService _orchestratorService;

        /// <summary>
        /// The orchestrator is the only injected dependency; the logger is created for this type.
        /// </summary>
        public IpsImportServices(IOrchestratorService orchestratorService)
        {
            _logger = new Log4NetLogging(typeof(IpsImportServices));
            _orchestratorService = orchestratorService;
        }

        /// <summary>
        /// Example: the orchestrator returns A targeted elsewhere plus untargeted B and C, and
        /// platforms P1, P2 and the local machine are enrolled; the result is A, B-P1, C-P1, B-P2,
        /// C-P2, with firmware copies filtered as below.
        /// </summary>
        public async Task<List<IContent>> DistributeUntargettedContents(string sourceLoc, string targetPlatformId = null)
        {
            var result = new List<IContent>();

            try
            {
                targetPlatformId = IpsDataResolver.ResolveToSerialNumber(targetPlatformId);
                var dordanorCancellationSource = new CancellationTokenSource();

                // The source location travels as the payload with an empty platform id, unlike the
                // per-platform request in ImportContentsToIps.
                var serviceRequest = new ServiceRequestSpecifier
                                         {
                                             ServiceRequestId = Guid.NewGuid(),
                                             PlatformId = string.Empty,
                                             UseCaseWorkItem = "EuCheckLocalRepo",
                                             UserAccount = DordanorConnectionInfo.DORDANORUser,
                                             ServiceRequestPayload = sourceLoc
                                         };

                // The token's source is never cancelled and the progress callback discards
                // reports, so the call runs until the orchestrator finishes.
                var orchestratorResult = await this._orchestratorService.ExecuteOrchestratorAsync(serviceRequest, dordanorCancellationSource.Token,
                    new Progress<ServiceRequestProgressResult>(this.ReportOrchestratorProgress));

                // Any state other than Completed only logs, and the method returns the empty list
                // created above.
                if (orchestratorResult.RequestState == ServiceRequestState.Completed)
                {
                    this._logger.Info("Operation success.");
                    // A result container of another type throws InvalidCastException before
                    // assignment, so the catch returns the empty list.
                    result = (List<IContent>)orchestratorResult.ResultContainer;

                    if (result.Count > 0)
                    {
                        // Distinct drops duplicates as judged by the content type's own equality,
                        // so each untargeted item is copied once per platform.
                        this._unTargetedContents = result.Where(x => x.TargetPlatform == "NotTargeted").Distinct().ToList();

                        if (this._unTargetedContents.Count > 0)
                        {
                            // Untargeted entries come back into the result only as per-platform
                            // copies.
                            result.RemoveAll(x => x.TargetPlatform == "NotTargeted");

                            List<string> enrolledPlatformAddress = null;

                            if (!string.IsNullOrEmpty(targetPlatformId))
                            {
                                enrolledPlatformAddress = new List<string> { targetPlatformId };
                            }
                            else
                            {
                                // A null list from the enrollment service skips distribution,
                                // leaving the result without its untargeted entries.
                                enrolledPlatformAddress = _enrollmentService.GetEnrolledPlatforms();
                            }

                            if (enrolledPlatformAddress != null)
                            {
                                // The match ignores case; if more than one entry matches,
                                // SingleOrDefault throws, and the catch returns the
                                // already-trimmed result.
                                var currentMachineAddress = enrolledPlatformAddress.SingleOrDefault(x => x.ToLower() == Names.GetFQDN().ToLower());

                                if (!string.IsNullOrEmpty(currentMachineAddress))
                                {
                                    // The local machine gets no copies, so a target platform equal
                                    // to the local name adds nothing.
                                    enrolledPlatformAddress.Remove(currentMachineAddress);
                                }

                                foreach (var platformAddress in enrolledPlatformAddress)
                                {
                                    foreach (var content in this._unTargetedContents)
                                    {
                                        var tmpContent = new DragonContent();

                                        // Depends only on platformAddress, so it yields the same
                                        // value for every content in the inner loop.
                                        var targetPlatformAdrParse = IpsDataResolver.ResolveToSerialNumber(platformAddress);
                                        var validContent = true;

                                        // Firmware goes only to a platform whose serial appears in
                                        // its location; other content types go to every platform.
                                        // Example: location "fw_SN1" is kept for SN1 and skipped
                                        // for SN2.
                                        if (content.ContentType == Types.Content.Firmware && !content.Location.Contains(targetPlatformAdrParse))
                                        {
                                            validContent = false;
                                        }

                                        if (validContent == true)
                                        {
                                            tmpContent.ContentStatus = content.ContentStatus;
                                            tmpContent.ContentType = content.ContentType;
                                            tmpContent.CreationDate = content.CreationDate;
                                            tmpContent.DdDetails = content.DdDetails;
                                            tmpContent.Details = content.Details;
                                            tmpContent.ExpirationDate = content.ExpirationDate;
                                            tmpContent.HumanReadableFileSize = content.HumanReadableFileSize;
                                            tmpContent.Id = content.Id;
                                            tmpContent.InstallType = content.InstallType;
                                            tmpContent.InstalledDate = content.InstalledDate;
                                            tmpContent.IsAnUpdate = content.IsAnUpdate;
                                            tmpContent.IsCertified = content.IsCertified;
                                            tmpContent.IsSelected = content.IsSelected;
                                            tmpContent.LastUpdateDate = content.LastUpdateDate;
                                            tmpContent.Manufacturer = content.Manufacturer;
                                            tmpContent.Model = content.Model;
                                            tmpContent.Name = content.Name;
                                            tmpContent.PartNumber = content.PartNumber;
                                            tmpContent.Protocol = content.Protocol;
                                            tmpContent.Size = content.Size;
                                            // Copies of firmware carry an empty version; other
                                            // types keep the original version.
                                            tmpContent.Version = content.ContentType == Types.Content.Firmware ? string.Empty : content.Version;
                                            tmpContent.TargetPlatform = targetPlatformAdrParse;
                                            // Example: location "C:\repo\pkg" and serial "SN1"
                                            // give "C:\repo\pkg-SN1". Id is copied unchanged, so
                                            // copies for different platforms share an Id.
                                            tmpContent.Location = string.Format(@"{0}-{1}", content.Location, targetPlatformAdrParse);
                                            // SourceObject points to the new copy, not to the
                                            // untargeted original.
                                            tmpContent.SourceObject = tmpContent;
                                            tmpContent.SourceObject = tmpContent;
                                            result.Add(tmpContent);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    this._logger.Info("Operation failed.");
                }
            }
            catch (Exception exp)
            {
                this._logger.Exception(exp);
            }

            return result;
        }

        /// <summary>
        /// Copies each existing content file into the platform's subfolder of the IPS content
        /// folder, then re-checks that repository and returns its contents minus
        /// DordanorUpdateIdentification entries. Any exception is logged and yields an empty list.
        /// </summary>
        public async Task<List<IContent>> ImportContentsToIps(List<IContent> contents, string targetPlatformId)
        {
            var result = new List<IContent>();

            try
            {
                targetPlatformId = IpsDataResolver.ResolveToSerialNumber(targetPlatformId);
                // Every file for this call lands in one folder named by the resolved serial
                // number.
                var destinationLocation = Path.Combine(ApplicationConstants.Repositories.IpsContentFolder, targetPlatformId);

                foreach (var content in contents)
                {
                    var filePath = content.Location;

                    lock (_fileLock)
                    {
                        // Contents whose file is missing are skipped without any log entry.
                        if (File.Exists(filePath))
                        {
                            // Only the file name is kept, so two contents with the same name from
                            // different folders map to one destination path.
                            FileHelper.Copy(filePath, Path.Combine(destinationLocation, Path.GetFileName(content.Location)), false);
                        }
                    }
                }

                var cancellationSource = new CancellationTokenSource();

                // Carries the platform id and no payload, so this check targets the platform's
                // repository rather than a source location.
                var serviceRequest = new ServiceRequestSpecifier
                                         {
                                             ServiceRequestId = Guid.NewGuid(),
                                             PlatformId = targetPlatformId,
                                             UseCaseWorkItem = "EuCheckLocalRepo",
                                             UserAccount = DordanorConnectionInfo.DORDANORUser
                                         };

                var orchestratorResult = await this._orchestratorService.ExecuteOrchestratorAsync(serviceRequest, cancellationSource.Token,
                    new Progress<ServiceRequestProgressResult>(this.ReportOrchestratorProgress));

                if (orchestratorResult.RequestState == ServiceRequestState.Completed)
                {

                    // As in DistributeUntargettedContents, a container of another type fails the
                    // cast and leaves the empty list.
                    result = (List<IContent>)orchestratorResult.ResultContainer;

                    if (result.Count > 0)
                    {
                        // Only DordanorUpdateIdentification entries are removed; every other
                        // content type is returned.
                        result.RemoveAll(c => c.ContentType == Types.Content.DordanorUpdateIdentification);
                    }
                }
            }
            catch (Exception exp)
            {
                _logger.Exception(exp);
            }

            return result;
        }

        /// <summary>
        /// Both orchestrator calls pass this as their progress sink; it ignores every report.
        /// </summary>
        private void ReportOrchestratorProgress(ServiceRequestProgressResult obj)
        {
        }
    }
}
