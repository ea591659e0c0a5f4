/*
 * Checks a PC's installed content against the cloud service and returns only the items it needs.
 * ProcessTask removes package definitions and binaries from the request's install base and stamps
 * it as a PC. It sends the mapped request through the container-resolved CloudServicesCryptography
 * and maps the reply back. On success, it compares the server's content list with the local one by
 * Id and version. The response it returns is always marked complete, with a header and a status
 * filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class CheckPcUpdates : ICheckUpdates, IDordanorTask<DordanorCheckUpdatesRequestSpecifier>
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Log id taken from the request header; it prefixes log entries and failure messages so
        /// they can be tied to the request.
        /// </summary>
        private string _infoId = string.Empty;
        /// <summary>
        /// Source of the CloudServicesCryptography used to send the request; ProcessTask resolves
        /// it on every call.
        /// </summary>
        private IUnityContainer _container;

        /// <summary>
        ///     Creates an instance of the CheckPcUpdates class.
        /// </summary>
        /// <param name="logger">The logger instance used to log data.</param>
        public CheckPcUpdates(IDordanorLogger logger)
        {
            // With only a logger supplied, the class builds its own empty container rather than
            // sharing one.
            this._container = new UnityContainer();
            this._logger = logger;
        }

        public CheckPcUpdates(IUnityContainer container)
        {
            this._container = container;
            // The logger comes from the supplied container, so it must be registered there before
            // construction.
            this._logger = container.Resolve<IDordanorLogger>();
        }

        /// <summary>
        ///     Processes the check updates request task for plant connection.
        /// </summary>
        /// <param name="requestSpecifier">The input request specifier.</param>
        /// <param name="userContext">The user context making the request.</param>
        /// <param name="cancellationToken">A cancellation token that should be watched for cancelling the task.</param>
        /// <param name="progress">An optional small progress object that can be updated during execution of the task.</param>
        /// <returns>An awaitable task that will contain the result of the task when the await statement has been completed. </returns>
        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            this._infoId = requestSpecifier.Header.LogId;

            // Kept as a fallback: the mapped response may arrive without a header, and the code
            // after the try block puts this one back.
            DordanorResponseHeader responseHeader = new DordanorResponseHeader()
            {
                ResponseId = System.Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            DordanorResponse finalResponse = new DordanorResponse()
            {
                Header = responseHeader
            };

            try
            {
                // The request type is set before mapping, and the same value later selects how the
                // response and failure messages are mapped.
                requestSpecifier.Header.RequestType = DordanorRequestType.PcCheckForUpdates;
                var cloudRequest = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);

                if (requestSpecifier.Payload != null && requestSpecifier.Payload.InstallBase != null)
                {
                    if (requestSpecifier.Payload.InstallBase.Contents != null)
                    {
                        // Package definitions and binaries are dropped, so they never count as
                        // local content in the entitlement comparison below.
                        var contents = requestSpecifier.Payload.InstallBase.Contents.Where(c => c.ContentTypeDetail.ContentType != ContentType.PackageDefinition && c.ContentTypeDetail.ContentType != ContentType.Binary).ToList();
                        requestSpecifier.Payload.InstallBase.Contents = contents;
                    }

                    // A null serial number becomes empty, so the fallback payload and the returned
                    // install base never carry null here.
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = (requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber == null) ? string.Empty : requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                    requestSpecifier.Payload.InstallBase.PlatformInformation.PlatformType = "PC";
                }

                var cloudServicesCryptography = _container.Resolve<CloudServicesCryptography>();
                var response = await cloudServicesCryptography.ProcessRequest(cloudRequest);

                // This replaces the response built above, including its header and status.
                finalResponse = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, response);

                // With no payload, the client still gets an install base holding the request's
                // serial number and an empty content list, plus a failure status.
                if (finalResponse.Payload == null)
                {
                    finalResponse.Payload = new DordanorCheckUpdatesResponsePayload()
                    {
                        InstallBase = new RegistrationInformation() { PlatformInformation = new PlatformInformation() { SerialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber }, Contents = new List<Content>() }
                    };
                    finalResponse.Status = DordanorResponseMessages.FailedMessageData(this._infoId + ", Failed to get Pc Updates.");
                }

                if (!finalResponse.Status.IsSuccessful)
                {
                    finalResponse.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, finalResponse.Status);
                }
                else if (finalResponse.Payload != null && finalResponse.Payload.InstallBase != null)
                {
                    var serverContents = finalResponse.Payload.InstallBase.Contents;

                    if (serverContents != null && serverContents.Any())
                    {
                        var entitlement = new List<Content>();
                        var localContents = requestSpecifier.Payload.InstallBase.Contents;

                        // Each server item goes to the entitlement when the local copy is older or
                        // absent. For example, local 1.2 against server 1.3 is added, while equal
                        // or newer local versions are skipped. If the request had no content list
                        // at all, nothing is added.
                        foreach (var c in serverContents.ToList())
                        {
                            Content serverContent;

                            if (localContents != null)
                            {
                                // This variable holds the local match for the server item's Id.
                                // SingleOrDefault throws when two local items share an Id, and
                                // that failure ends up in the catch block.
                                serverContent = localContents.SingleOrDefault(x => x.Id == c.Id);

                                if (serverContent != null)
                                {
                                    if (DataMapper.GetVersion(serverContent.Version).CompareTo(DataMapper.GetVersion(c.Version)) < 0)
                                    {
                                        entitlement.Add(c);
                                    }
                                }
                                else
                                {
                                    entitlement.Add(c); // new to pc
                                }
                            }
                        }

                        this._logger.LogInfo(this._infoId, "Pc Entitlement:" + entitlement.Count);

                        // The request's own install base becomes the payload, so the client gets
                        // its PC platform information back with only the needed items. When the
                        // server list is null or empty, the mapped payload is left as it is.
                        requestSpecifier.Payload.InstallBase.Contents = entitlement;

                        finalResponse.Payload = new DordanorCheckUpdatesResponsePayload()
                        {
                            InstallBase = requestSpecifier.Payload.InstallBase
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception at any step turns into a failure status. Whatever response existed
                // at that point is kept.
                finalResponse.Status = DordanorResponseMessages.FailedMessageData(ex);
                this._logger.LogException(this._infoId, ex);
            }

            if (finalResponse.Header == null)
            {
                finalResponse.Header = responseHeader;
            }

            // A null status at this point counts as success, for example when the catch block did
            // not run and no mapping supplied a status.
            finalResponse.Status = finalResponse.Status ?? DordanorResponseMessages.SuccessfulMessageData();
            finalResponse.Header.IsComplete = true;

            // Return the response that should be sent to the client.
            return finalResponse;
        }
    }
}
