using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using CmsContent = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;
using CmsData = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Data;
using CmsContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;
using ComponentType = Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices.ContentType;
using ProxyUserContext = Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices.UserContext;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy
{
    /// <summary>
    /// Maps the DORDANOR requests to the web service's requests and its responses back.
    /// </summary>
    public static class CloudServicesObjectMapper
    {
        private const string LicenseKey = "LicenseKey";

        public static Request MapRequest(this IDordanorRequestSpecifier requestSpecifier, DordanorUserContext userContext)
        {
            var header = requestSpecifier.Header;
            var payload = requestSpecifier.Payload;
            var installBase = payload == null ? null : payload.InstallBase;
            var platform = installBase == null ? null : installBase.PlatformInformation;
            var contents = installBase == null || installBase.Contents == null ? new List<CmsContent>() : installBase.Contents;

            return new Request
            {
                RequestHeader = new RequestHeader
                {
                    RequestId = header.RequestId,
                    RequestType = MapRequestType(header.RequestType),
                    RequestDate = DateTime.UtcNow
                },
                AuthenticationInformation = header.AuthenticationCredentials == null
                    ? null
                    : new AuthenticationInformation
                    {
                        UserName = header.AuthenticationCredentials.UserName,
                        Password = header.AuthenticationCredentials.Password
                    },
                UserContext = userContext == null
                    ? null
                    : new ProxyUserContext
                    {
                        ClientIPAddress = userContext.ClientIPAddress,
                        ClientMachineMacAddress = userContext.ClientMachineMacAddress,
                        ClientMachineTimeZone = userContext.ClientMachineTimeZone,
                        ClientMachineOperatingSystem = userContext.ClientMachineOperatingSystem,
                        ClientMachineLanguage = userContext.ClientMachineLanguage
                    },
                RequestPayLoad = new RequestPayLoad
                {
                    SystemInformation = new RequestSystemInformation
                    {
                        SerialNumber = platform == null ? null : platform.SerialNumber,
                        PlatformType = payload != null && !string.IsNullOrEmpty(payload.PlatformType)
                            ? payload.PlatformType
                            : platform == null ? null : platform.PlatformType,
                        RequestContents = contents.Select(MapRequestContent).ToArray()
                    }
                }
            };
        }

        private static RequestContent MapRequestContent(CmsContent content)
        {
            var contentType = content.ContentTypeDetail == null ? CmsContentType.Unknown : content.ContentTypeDetail.ContentType;
            return new RequestContent
            {
                Id = content.Id,
                Name = string.IsNullOrEmpty(content.FileName) ? content.Id : content.FileName,
                Version = content.Version,
                CloudServicesContentType = MapContentTypeToComponentType(contentType),
                ActivationKey = contentType == CmsContentType.RFActive ? content.Description : null,
                ContentStatus = content.ContentStatus
            };
        }

        /// <summary>
        /// The web service's transaction for each request type the cloud tasks send.
        /// </summary>
        private static RequestType MapRequestType(DordanorRequestType requestType)
        {
            switch (requestType)
            {
                case DordanorRequestType.AuthenticateUserCredentials: return RequestType.AuthenticateUserCredentials;
                case DordanorRequestType.ActivatePlatform: return RequestType.ActivatePlatform;
                case DordanorRequestType.Activate: return RequestType.Activate;
                case DordanorRequestType.QueryForUpdates: return RequestType.QueryForUpdates;
                case DordanorRequestType.QueryForServiceContract: return RequestType.QueryForServiceContract;
                case DordanorRequestType.ContractDetails: return RequestType.ContractDetails;
                case DordanorRequestType.PcCheckForUpdates: return RequestType.PcCheckForUpdates;
                case DordanorRequestType.DownloadLicense: return RequestType.DownloadLicense;
                case DordanorRequestType.RegisterApp: return RequestType.RegisterApp;
                case DordanorRequestType.Register: return RequestType.Register;
                case DordanorRequestType.Set: return RequestType.Set;
                case DordanorRequestType.GetDefaultComponents: return RequestType.GetDefaultComponents;
                case DordanorRequestType.GetLicenseActivationRequest: return RequestType.GetLicenseActivationRequest;
                case DordanorRequestType.GetContent: return RequestType.GetContent;
                case DordanorRequestType.UpdateContentDeliveryStatus: return RequestType.ContentDeliveryStatus;
                case DordanorRequestType.SyncronizeContentStatus: return RequestType.SyncronizeContentStatus;
                case DordanorRequestType.PpDeliverContent: return RequestType.PpDeliverContent;
                default: return RequestType.Unknown;
            }
        }

        /// <summary>
        /// A response is successful when the service says so and sent no error message; a failed
        /// one carries the service's error codes and texts.
        /// </summary>
        public static DordanorResponse MapResponse(DordanorRequestType requestType, Response response)
        {
            var result = new DordanorResponse();
            if (response == null)
            {
                result.Status = DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.NullOrEmptyResponse);
                return result;
            }

            if (response.ResponseHeader != null)
            {
                result.Header = new DordanorResponseHeader
                {
                    RequestId = response.ResponseHeader.RequestId,
                    ResponseId = response.ResponseHeader.ResponseId,
                    TimeStamp = response.ResponseHeader.ResponseDate
                };
            }

            var errors = (response.ResponseMessages ?? new ResponseMessage[0]).Where(m => m.IsError).ToList();
            if (response.ResponseHeader == null || !response.ResponseHeader.IsSuccessful || errors.Any())
            {
                result.Status = new Status(string.Join("\n", errors.Select(m => m.MessageCode + " " + m.MessageInfo)), StatusType.Dordanor, false);
                return result;
            }

            result.Status = DordanorResponseMessages.SuccessfulMessageData();
            if (response.ResponsePayLoad != null && response.ResponsePayLoad.SystemInformation != null)
            {
                var payload = CreatePayload(requestType);
                payload.InstallBase = new RegistrationInformation
                {
                    PlatformInformation = new PlatformInformation { SerialNumber = response.ResponsePayLoad.SystemInformation.SerialNumber },
                    Contents = (response.ResponsePayLoad.SystemInformation.ResponseContents ?? new ResponseContent[0]).Select(MapResponseContent).ToList()
                };
                result.Payload = payload;
            }

            return result;
        }

        private static IDordanorResponsePayload CreatePayload(DordanorRequestType requestType)
        {
            switch (requestType)
            {
                case DordanorRequestType.AuthenticateUserCredentials:
                    return new DordanorAuthenticateUserResponsePayload();
                case DordanorRequestType.ActivatePlatform:
                case DordanorRequestType.Activate:
                    return new DordanorActivatePlatformResponsePayload();
                case DordanorRequestType.Register:
                case DordanorRequestType.Set:
                    return new DordanorRegisterComponentsResponsePayload();
                case DordanorRequestType.GetDefaultComponents:
                    return new DordanorGetDefaultComponentsResponsePayload();
                case DordanorRequestType.GetLicenseActivationRequest:
                case DordanorRequestType.GetContent:
                    return new DordanorGetContentResponsePayload();
                case DordanorRequestType.UpdateContentDeliveryStatus:
                case DordanorRequestType.SyncronizeContentStatus:
                    return new DordanorContentdeliveryStatusResponsePayload();
                default:
                    return new DordanorCheckUpdatesResponsePayload();
            }
        }

        private static CmsContent MapResponseContent(ResponseContent content)
        {
            return new CmsContent
            {
                Id = content.Id,
                AppId = content.AppId,
                FileName = content.Name,
                Description = content.Description,
                Version = content.Version,
                Publisher = content.Publisher,
                ContentStatus = content.ContentStatus,
                ContentTypeDetail = new ContentTypeDetail(MapComponentTypeToContentType(content.CloudServicesContentType),
                    string.IsNullOrEmpty(content.ContentLicenseKey) ? null : new[] { new CmsData { Key = LicenseKey, Value = content.ContentLicenseKey } })
            };
        }

        /// <summary>
        /// A failed status with the service's codes told in the DORDANOR messages' words; an error
        /// the messages do not know is reported as the failed request type.
        /// </summary>
        public static Status MapFailedResponseMessageString(DordanorRequestType requestType, Status status)
        {
            var text = status.StatusData == null ? string.Empty : status.StatusData.ToString();
            var known = typeof(DordanorResponseMessages).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => f.GetValue(null) as DordanorResponseDescription)
                .FirstOrDefault(d => d != null && !string.IsNullOrEmpty(text) && text.StartsWith(d.Code));
            if (known != null)
            {
                return DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.ParseCode(known));
            }

            return DordanorResponseMessages.FailedMessageData(string.Format(DordanorResponseMessages.ParseCode(DordanorResponseMessages.DordanorCloudServiceProcessException), requestType) + " " + text);
        }

        public static ComponentType MapContentTypeToComponentType(CmsContentType contentType)
        {
            ComponentType componentType;
            switch (contentType)
            {
                case CmsContentType.DD:
                    return ComponentType.DevicePackage;
                case CmsContentType.OS:
                    return ComponentType.OperatingSystem;
                default:
                    return Enum.TryParse(contentType.ToString(), out componentType) ? componentType : ComponentType.Unknown;
            }
        }

        public static CmsContentType MapComponentTypeToContentType(ComponentType componentType)
        {
            CmsContentType contentType;
            switch (componentType)
            {
                case ComponentType.DevicePackage:
                    return CmsContentType.DD;
                case ComponentType.OperatingSystem:
                    return CmsContentType.OS;
                default:
                    return Enum.TryParse(componentType.ToString(), out contentType) ? contentType : CmsContentType.Unknown;
            }
        }

        public static ContentDeliveryStatusType MapContentDeliveryStatusType(DordanorContentDeliveryStatusTypes statusType)
        {
            ContentDeliveryStatusType result;
            return Enum.TryParse(statusType.ToString(), out result) ? result : ContentDeliveryStatusType.Failed;
        }

        /// <summary>
        /// The TREX platforms' registrations as the service takes them.
        /// </summary>
        public static List<RegisterTrexInformation> MapRequestTrexInformation(this List<RegistrationFile> registrationFiles)
        {
            return registrationFiles.Where(rf => rf.SystemAttributes != null).Select(rf => new RegisterTrexInformation
            {
                SystemAttributes = new TrexSystemAttributes
                {
                    SerialNumber = rf.SystemAttributes.SerialNumber,
                    Model = rf.SystemAttributes.Model,
                    ParentPlatformId = rf.SystemAttributes.ParentPlatformId
                },
                Software = new TrexSoftware
                {
                    Applications = (rf.Software == null || rf.Software.Applications == null ? new List<Application>() : rf.Software.Applications)
                        .Select(a => new RequestContent { Id = a.Id, Name = a.Name, Version = a.Version }).ToArray()
                }
            }).ToList();
        }
    }
}
