/*
 * Builds and sends a content license request to the cloud service for local-account contents found
 * in a check-updates request. ProcessTask gathers those contents from the install base and from a
 * registration file's TREX entry, and ParsePayload copies each one with its version trimmed to
 * major.minor. ProcessTask then rewrites the install base contents with those copies and, if
 * pre-registration is requested, calls PreregisterApps before GetLicenseFromDORDANOR. Both cloud
 * calls resolve the client from the Unity container and change the request type on the shared
 * request header. Any exception in ProcessTask becomes a failed status, and the returned header is
 * always marked complete.
 */
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class CheckContentLicense : Interfaces.Tasks.ICheckUpdates
    {
        //constructor
        public CheckContentLicense(IDordanorLogger logger)
        {
            // With this constructor _container stays null, so resolving the cloud client in either
            // helper throws; ProcessTask's catch turns that into a failed status.
            _logger = logger;
        }

        /// <summary>
        /// Only this constructor sets the container, which GetLicenseFromDORDANOR and PreregisterApps
        /// need to resolve the cloud service client.
        /// </summary>
        public CheckContentLicense(IUnityContainer container)
        {
            _container = container;
            _logger = container.Resolve<IDordanorLogger>();
        }

        private IDordanorLogger _logger;
        private IUnityContainer _container;
        /// <summary>
        /// Log id for the current request; each ProcessTask call overwrites it, and both helper
        /// methods read it when they log.
        /// </summary>
        private string _infoId = string.Empty;


        // functions
        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // Set first so that every later log line, including the ones from the catch blocks,
            // carries this request's log id.
            _infoId = requestSpecifier.Header.LogId;
            
            // ResponseId is Guid.Empty and IsComplete stays false until the very end of
            // ProcessTask; this header is also used when the returned response has none.
            var responseHeader = new DordanorResponseHeader { ResponseId = Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            var response = new DordanorResponse { Header = responseHeader };
            var finalResponse = new DordanorResponse { Header = responseHeader };
			try
			{
				var preregister = false;
				if (requestSpecifier.Payload != null)
				{
					// The payload is expected to be an DordanorCheckUpdatesRequestPayload. Any other
					// type throws InvalidCastException, which the catch below turns into a failed
					// status.
					preregister = ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).Preregister;

					var regInfo = new List<ContentsToDownload>();

					var checkForLicense = new List<Content>();
					if (requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.Contents != null)
					{
						// Writes the resolved parent serial number back into the caller's payload,
						// so validation, logging and the cloud request all use that value.
						requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
						Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);

						_logger.LogInfo(_infoId, $"Check Licenses:{requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber}");

						//check some license for the the user data to use
						var devices = requestSpecifier.Payload.InstallBase.Contents.Where(c => c.ContentTypeDetail.ContentType == ContentType.LocalAccount)
							.GroupBy(x => new { x.Id }).Select(ci => ci.First()).ToList();

						// Duplicate Ids keep their first occurrence: contents with Ids A, B, A
						// yield A (the first one) and B.
						if (devices != null)
							checkForLicense.AddRange(devices);
					}

					if (((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).RegistrationFile != null)
					{
						var registrationFile = ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).RegistrationFile;

						List<RegistrationInformation> registrationInformation;
						registrationInformation = DataMapper.MapRegFileToRegInfo(registrationFile);

						// SingleOrDefault gives null when there is no TREX entry, so nothing is
						// added; more than one TREX entry throws, and the catch reports it as a
						// failure.
						var devices = registrationInformation.SingleOrDefault(x => x.PlatformInformation.PlatformType == "TREX")?.Contents;
						var checktreStoreAccount = new List<Content> { };
						if (devices != null)
							checktreStoreAccount = devices.Where(c => c.ContentTypeDetail.ContentType == ContentType.LocalAccount)
							.GroupBy(x => new { x.Id }).Select(ci => ci.First()).ToList();

						if (checktreStoreAccount != null)
							checkForLicense.AddRange(checktreStoreAccount);
					}

					if (checkForLicense.Any())
					{
						// Install base contents were added before registration-file contents, so
						// when both sources have the same Id, this second dedupe keeps the install
						// base one.
						regInfo = ParsePayload(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber, 
							checkForLicense.GroupBy(x => new { x.Id }).Select(ci => ci.First()).ToList(), 
							(DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload);

						// Clears the caller's own list and refills it, so the request sent later
						// carries only the trimmed-version copies built by ParsePayload.
						requestSpecifier.Payload.InstallBase.Contents.Clear();

						foreach (var ri in regInfo)
						{
							if (ri.DownloadLicense)
							{
								requestSpecifier.Payload.InstallBase.Contents.Add(ri.Content);
							}
						}
					}
				}


				// Stays false when the payload is null, in which case the license request is sent
				// with the install base unchanged.
				if (preregister)
				{
					_logger.LogInfo(_infoId, "Pre-register apps");
					// The header and install base are the same objects as in the original request,
					// so PreregisterApps setting RequestType to RegisterApp also changes
					// requestSpecifier.Header until GetLicenseFromDORDANOR sets it to
					// DownloadLicense.
					var requestSpecifierRegister = new DordanorRegisterComponentsRequestSpecifier
					{
						Header = requestSpecifier.Header,
						Payload = new DordanorRegisterComponentsRequestPayload
						{
							InstallBase = requestSpecifier.Payload.InstallBase,
							PlatformType = "TREX",
							RegistrationFile = null,
							RegistrationInformation = null,
						}
					};

					var regResponse = await PreregisterApps(requestSpecifierRegister, userContext);
					// The license request is sent only when pre-registration reports success;
					// otherwise the response keeps the initial header and no status is set here.
					if (regResponse.Status.IsSuccessful)
						response = await GetLicenseFromDORDANOR(requestSpecifier, userContext);
				}
				else
				{
					response = await GetLicenseFromDORDANOR(requestSpecifier, userContext);
				}

			}
			catch (Exception e)
			{
				response.Status = DordanorResponseMessages.FailedMessageData(e);
				_logger.LogException(_infoId, e);
			}

			// A response mapped from the cloud reply may come back without a header; the request's
			// own header is used in that case so the request id and the completion flag are still
			// set.
			if (response.Header == null)
			{
				response.Header = responseHeader;
			}
			response.Header.IsComplete = true;
			return await Task.FromResult(response);
        }

		private async Task<DordanorResponse> GetLicenseFromDORDANOR(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext)
		{
			// Changes the caller's header in place; MapResponse and the failure mapping below read
			// this request type.
			requestSpecifier.Header.RequestType = DordanorRequestType.DownloadLicense;

			// A null or empty contents list is left as it is; otherwise only LocalAccount contents
			// are kept, with the first occurrence of each Id.
			if (requestSpecifier.Payload.InstallBase.Contents != null && requestSpecifier.Payload.InstallBase.Contents.Any())
			{
				var devices = requestSpecifier.Payload.InstallBase.Contents.Where(c => c.ContentTypeDetail.ContentType == ContentType.LocalAccount)
					.GroupBy(x => new { x.Id }).Select(ci => ci.First()).ToList();

				requestSpecifier.Payload.InstallBase.Contents = devices;
			}

			var requestData = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
			var cloudServices = _container.Resolve<CloudServicesCryptography>();
			var checkUpdatesResponse = await cloudServices.ProcessRequest(requestData);

			// SystemInformation may be null, but ResponsePayLoad is dereferenced without a check.
			if (checkUpdatesResponse.ResponsePayLoad.SystemInformation?.ResponseContents != null)
			{
				// Keeps only contents that carry a license key: three returned contents, one of
				// them with an empty key, leave two.
				checkUpdatesResponse.ResponsePayLoad.SystemInformation.ResponseContents = checkUpdatesResponse.ResponsePayLoad.SystemInformation.ResponseContents.Where(c => !string.IsNullOrEmpty(c.ContentLicenseKey)).ToArray();
			}

			DordanorResponse responseFromDORDANOR;
			var finalResponse = new DordanorResponse
			{
				Header = new DordanorResponseHeader { RequestId = requestSpecifier.Header.RequestId, IsComplete = false }
			};

			responseFromDORDANOR = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, checkUpdatesResponse);
			if (!responseFromDORDANOR.Status.IsSuccessful)
			{
				// A failed status is replaced by the message form that the mapper builds for this
				// request type.
				responseFromDORDANOR.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, responseFromDORDANOR.Status);
			}

			return responseFromDORDANOR;
		}


		/// <summary>
		/// Pairs a content copy with the serial number it belongs to and a flag that ProcessTask
		/// checks before putting the content back into the request.
		/// </summary>
		private struct ContentsToDownload
        {
            public string SerialNumber;
            public Content Content;
            public bool DownloadLicense;
        }

        /// <summary>
        /// this function check if the content need to download the license from dordanor
        /// </summary>
        /// <param name="checkForLicense"></param>
        /// <param name="requestPayload"></param>
        /// <returns></returns>
        private List<ContentsToDownload> ParsePayload(string serialNumber, List<Content> checkForLicense, DordanorCheckUpdatesRequestPayload requestPayload)
        {
            // Filled only from registration-file TREX entries below; the method returns
            // contentsToReturn, not this list.
            var returnContents = new List<ContentsToDownload>();

            var contentsToCheck = new List<ContentsToDownload>();
            var contentsToReturn = new List<ContentsToDownload>();


            #region Get list with version adjusted
            //Add the contents with their version turned into major.minor
            // It may have 3 tiers versioning: major.minor.patch
            //As the customer may not have that level of detail we only test the Mnajor.Minor
            contentsToCheck.AddRange(checkForLicense.Select(c => new ContentsToDownload
            {
                Content = new Content
                {
                    AppId = c.AppId,
                    Description = c.Description,
                    Id = c.Id,
                    Version = DataMapper.GetVersionMajorMinor(c.Version),
                    ContentTypeDetail = c.ContentTypeDetail
                },
                SerialNumber = serialNumber
            }));
            #endregion

            #region Preregister Apps
            // Each TREX registration entry adds its CmsLocalAccount contents with that entry's own
            // serial number and a major.minor version; here, unlike the copies above, PartNumber
            // is also copied.
            if (requestPayload.RegistrationFile != null)
            {
                var regInfo = DataMapper.MapRegFileToRegInfo(requestPayload.RegistrationFile);


                foreach (var registrationInformation in regInfo.Where(x => x.PlatformInformation.PlatformType == "TREX"))
                {
					// add in the prereg and local cmsLocalAccount
					returnContents.AddRange(registrationInformation.Contents.Where(x => x.ContentTypeDetail.ContentType == ContentType.CmsLocalAccount).Select(c => new ContentsToDownload
					{
						Content = new Content
						{
							AppId = c.AppId,
							PartNumber = c.PartNumber,
							Description = c.Description,
							Id = c.Id,
							Version = DataMapper.GetVersionMajorMinor(c.Version),
							ContentTypeDetail = c.ContentTypeDetail
						},
						SerialNumber = registrationInformation.PlatformInformation.SerialNumber
					}));
				}
            }
			#endregion

			// Every checked content is marked for license download, so the result holds one entry
			// per input content in input order; an empty input gives an empty list.
			if (contentsToCheck.Any())
			{
				// add in the new content in the 
				foreach (var content in contentsToCheck)
				{
					bool DownloadLicense = true;

					// The Content here is the trimmed copy, which only has AppId, Description, Id,
					// Version and ContentTypeDetail, so any other fields of the original are not
					// sent.
					contentsToReturn.Add(new ContentsToDownload
					{
						SerialNumber = content.SerialNumber,
						Content = content.Content,
						DownloadLicense = DownloadLicense,
                    
					});

				}

			}

            return contentsToReturn;
        }

        private async Task<DordanorResponse> PreregisterApps(DordanorRegisterComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext)
        {
            // Default response so that the catch block has a header and an object to set a status
            // on.
            var response = new DordanorResponse
            {
                Header = new DordanorResponseHeader { RequestId = requestSpecifier.Header.RequestId, IsComplete = false }
            };
            try
            {
                // Sets the request type on the header shared with the check-updates request;
                // MapRequest and MapResponse below read it.
                requestSpecifier.Header.RequestType = DordanorRequestType.RegisterApp;
                var requestData = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                var cloudServices = _container.Resolve<CloudServicesCryptography>();
                var appRegisterResponse = await cloudServices.ProcessRequest(requestData);
                // Same filtering as the license request: only returned contents with a non-empty
                // license key are kept.
                if (appRegisterResponse.ResponsePayLoad.SystemInformation?.ResponseContents != null)
                {
                    appRegisterResponse.ResponsePayLoad.SystemInformation.ResponseContents =
                        appRegisterResponse.ResponsePayLoad.SystemInformation.ResponseContents.Where(c => !string.IsNullOrEmpty(c.ContentLicenseKey)).ToArray();
                }

                response = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, appRegisterResponse);
                if (!response.Status.IsSuccessful)
                {
                    response.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, response.Status);
                }
            }
            catch (Exception e)
            {
                // Errors here are caught locally and logged twice, once as a fixed message and
                // once with the exception under the request's log id.
                response.Status = DordanorResponseMessages.FailedMessageData(e);
                _logger.Log("Error in Get License pre-registration.");
                _logger.LogException(_infoId, e);
            }

            response.Status = DordanorResponseMessages.SuccessfulMessageData();
            response.Header.IsComplete = true;
            return await Task.FromResult(response);


        }

    }
}
