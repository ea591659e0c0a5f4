/*
 * Copies each content file and registration file named in a get-content request out of the IPS
 * repository into a per-platform folder under the request's target location, and returns what was
 * copied. Every copy runs on its own thread-pool task through one shared IpsContentRepo, and
 * results are read only after all tasks have finished. A failed copy does not stop the run. It
 * becomes a status message, the copies that returned a Content or RegistrationFile still go into
 * the payload, and the first message gathered becomes the response status.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    /// <summary>
    /// Implements IGetContents, so it takes the same request specifier and returns the same
    /// response shape as GetContents.
    /// </summary>
    public class ExportContents : IGetContents
    {
        private const string _infoId = "ExportContents";
        private IDordanorLogger _logger;

        #region " Constructors "

        public ExportContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public ExportContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        #endregion

        /// <summary>
        /// Errors are carried in Status rather than thrown, and the header is marked complete on
        /// every path that reaches the end.
        /// </summary>
        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            DordanorResponse response = new DordanorResponse();
            response.Header = new DordanorResponseHeader()
            {
                ResponseId = Guid.NewGuid(),
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            try
            {
                var contents = requestSpecifier.Payload.InstallBase.Contents;
                // Registration files exist only on DordanorGetContentRequestPayload, so any other
                // payload type fails this cast, which ends in the outer catch with a failed
                // status.
                var rfs = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile;
                List<Content> resultContent = new List<Content>();
                List<RegistrationFile> resultRfCollection = new List<RegistrationFile>();
                var platformSerialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;

                // PlatformId is taken from the request's platform before the loops below reuse
                // platformSerialNumber for per-file folder names.
                var repo = new IpsContentRepo()
                {
                    PlatformId = platformSerialNumber
                };

                var tasks = new List<Task<object>>();
                var statusMessages = new List<Velledex.InPlant.Common.Status.Status>();

                // Used only for progress; the content loop runs only when contents is non-empty,
                // so the division below never sees a zero total.
                int totalNumberOfObject = contents.Count + rfs.Count;
                int numberOfObjectCopiedSoFar = 0;

                _logger.LogInfo(_infoId, $"Exporting {contents.Count} Contents and {rfs.Count} RFs");

                foreach (Content content in contents)
                {
                    // Progress up to 50 percent is reported before each content copy starts. For
                    // example, with 3 contents and 1 registration file the total is 4, giving 0,
                    // 12.5 and 25. Registration files report nothing here, and 100 is reported
                    // only once all copies succeed.
                    double percent = ((double)numberOfObjectCopiedSoFar / totalNumberOfObject) * 50; // Since filetransfer already reports the progress for transfer
                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), percent, DordanorRequestState.InProgress));
                    try
                    {
                        var filePath = content.Location;
                        platformSerialNumber = LocalRepository.Helper.GetLastFolderNameFromPath(filePath);
                        // The target path is TargetLocation, then the folder name the helper takes
                        // from the source path, then the source file name.
                        var targetFile = Path.Combine(((DordanorGetContentRequestPayload)requestSpecifier.Payload).TargetLocation, platformSerialNumber, Path.GetFileName(filePath));
                        // The copy is only started here, not awaited, so this catch sees
                        // exceptions from building the path, not from the copy itself.
                        var copyTask = Task.Run(() => repo.MoveObjectFileFromIPS(content, targetFile));
                        tasks.Add(copyTask);

                    }
                    catch (Exception ex)
                    {
                        statusMessages.Add(DordanorResponseMessages.FailedMessageData(ex));
                    }

                    numberOfObjectCopiedSoFar++;
                }

                // Uses the same path rule as for contents but has no per-item try, so an error
                // while building a registration file's path drops to the outer catch, and the
                // response then has no payload.
                foreach (var ri in rfs)
                {
                    var filePath = ri.Location;
                    platformSerialNumber = LocalRepository.Helper.GetLastFolderNameFromPath(filePath);
                    var targetFile = Path.Combine(((DordanorGetContentRequestPayload)requestSpecifier.Payload).TargetLocation, platformSerialNumber, Path.GetFileName(filePath));
                    var copyTask = Task.Run(() => repo.MoveObjectFileFromIPS(ri, targetFile));
                    tasks.Add(copyTask);
                }


                try
                {
                    // Awaiting WhenAll rethrows one exception from a faulted task; catching it
                    // here lets the loop below still collect the tasks that succeeded.
                    await Task.WhenAll(tasks.ToArray());
                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, DordanorRequestState.InProgress));
                }
                catch (Exception ex)
                {
                    statusMessages.Add(DordanorResponseMessages.FailedMessageData(ex));
                    _logger.LogInfo(_infoId, ex.Message);
                }

                foreach (var task in tasks)
                {
                    try
                    {
                        // Reading Result on a faulted task throws, and the catch turns that into
                        // another status message. The exact type comparison leaves a subclass of
                        // Content or RegistrationFile, or a null result, out of the payload.
                        if (task.Result != null && task.Result.GetType() == typeof(Content))
                        {
                            resultContent.Add((Content)task.Result);
                        }
                        else if (task.Result != null && task.Result.GetType() == typeof(RegistrationFile))
                        {
                            resultRfCollection.Add((RegistrationFile)task.Result);
                        }
                    }
                    catch (Exception ex)
                    {
                        statusMessages.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogInfo(_infoId, ex.Message);
                    }
                }
                response.Payload = new DordanorGetContentResponsePayload()
                {
                    InstallBase = new Velledex.InPlant.InformationModel.Platform.RegistrationInformation
                    {
                        Contents = resultContent,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId
                    },
                    RegistrationFile = resultRfCollection
                };

                // The first failure gathered in statusMessages, if any, becomes the status, so
                // partial failures are not reported as success.
                response.Status = statusMessages.Count > 0 ? statusMessages[0] : DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception ex)
            {
                // Reached for failures outside the per-copy handling, in which case Payload stays
                // unset.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogInfo(_infoId, ex.Message);
            }


            response.Header.IsComplete = true;
            return response;
        }
    }
}
