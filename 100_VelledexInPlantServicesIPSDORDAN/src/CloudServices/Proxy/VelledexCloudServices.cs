using System;
using System.Runtime.Serialization;
using System.ServiceModel;

// The client of the DORDANOR web service: its contract and data contracts, written from what the
// cloud tasks send and read.
namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices
{
    /// <summary>
    /// The DORDANOR web service (BasicHttpBinding at DordanorServiceEndpoint).
    /// </summary>
    [ServiceContract]
    public interface IVelledexCloudServices
    {
        [OperationContract]
        Response ProcessRequest(Request request);

        /// <summary>
        /// A request that carries sign-in credentials.
        /// </summary>
        [OperationContract]
        Response ProcessRequestWithCrypto(Request request);

        /// <summary>
        /// A content file, whole or from ByteStart on, or a download link for it.
        /// </summary>
        [OperationContract]
        ResponseFile ProcessGetContent(FileRequest fileRequest);

        [OperationContract]
        DeliveryStatusResponse ProcessDeliveryStatus(ContentDeliveryStatusRequest contentDeliveryStatusRequest);
    }

    /// <summary>
    /// The transaction a request asks for.
    /// </summary>
    [DataContract]
    public enum RequestType
    {
        [EnumMember] Unknown,
        [EnumMember] AuthenticateUserCredentials,
        [EnumMember] ActivatePlatform,
        [EnumMember] Activate,
        [EnumMember] QueryForUpdates,
        [EnumMember] QueryForServiceContract,
        [EnumMember] ContractDetails,
        [EnumMember] PcCheckForUpdates,
        [EnumMember] DownloadLicense,
        [EnumMember] RegisterApp,
        [EnumMember] Register,
        [EnumMember] Set,
        [EnumMember] GetDefaultComponents,
        [EnumMember] GetLicenseActivationRequest,
        [EnumMember] GetContent,
        [EnumMember] ContentDeliveryStatus,
        [EnumMember] SyncronizeContentStatus,
        [EnumMember] PpDeliverContent
    }

    /// <summary>
    /// The service's component types.
    /// </summary>
    [DataContract]
    public enum ContentType
    {
        [EnumMember] Unknown,
        [EnumMember] Application,
        [EnumMember] Firmware,
        [EnumMember] FirmwareUpdate,
        [EnumMember] DevicePackage,
        [EnumMember] OperatingSystem,
        [EnumMember] License,
        [EnumMember] Activation,
        [EnumMember] ActivationContent,
        [EnumMember] ContentData,
        [EnumMember] ServiceContract,
        [EnumMember] Documentation,
        [EnumMember] PcContent
    }

    /// <summary>
    /// Delivery statuses, named as the install base names them, and Failed.
    /// </summary>
    [DataContract]
    public enum ContentDeliveryStatusType
    {
        [EnumMember] Failed,
        [EnumMember] ReadyForDownload,
        [EnumMember] SuccessfullyDownloaded,
        [EnumMember] Inprogress,
        [EnumMember] InstalledSuccessfully,
        [EnumMember] CancelDownload,
        [EnumMember] CancelInstallation,
        [EnumMember] PauseDownload,
        [EnumMember] Uninstalled,
        [EnumMember] DownloadTerminated,
        [EnumMember] FailedDownload,
        [EnumMember] FailedInstallation,
        [EnumMember] AddContent,
        [EnumMember] End
    }

    /// <summary>
    /// Statuses the service gives contents (the install base's content status values).
    /// </summary>
    public static class ContentStatus
    {
        public const int Not_Activated = 26;
    }

    [DataContract]
    public class Request
    {
        [DataMember] public RequestHeader RequestHeader { get; set; }
        [DataMember] public AuthenticationInformation AuthenticationInformation { get; set; }
        [DataMember] public UserContext UserContext { get; set; }
        [DataMember] public RequestPayLoad RequestPayLoad { get; set; }
    }

    [DataContract]
    public class RequestHeader
    {
        [DataMember] public Guid RequestId { get; set; }
        [DataMember] public RequestType RequestType { get; set; }
        [DataMember] public DateTime RequestDate { get; set; }
    }

    [DataContract]
    public class AuthenticationInformation
    {
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
    }

    [DataContract]
    public class UserContext
    {
        [DataMember] public string ClientIPAddress { get; set; }
        [DataMember] public string ClientMachineMacAddress { get; set; }
        [DataMember] public string ClientMachineTimeZone { get; set; }
        [DataMember] public string ClientMachineOperatingSystem { get; set; }
        [DataMember] public string ClientMachineLanguage { get; set; }
    }

    [DataContract]
    public class RequestPayLoad
    {
        [DataMember] public RequestSystemInformation SystemInformation { get; set; }
    }

    [DataContract]
    public class RequestSystemInformation
    {
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string PlatformType { get; set; }
        [DataMember] public RequestContent[] RequestContents { get; set; }
        [DataMember] public RegisterTrexInformation TrexInformation { get; set; }
    }

    [DataContract]
    public class RequestContent
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public ContentType CloudServicesContentType { get; set; }
        [DataMember] public string ActivationKey { get; set; }
        [DataMember] public int ContentStatus { get; set; }
    }

    /// <summary>
    /// A TREX platform's registration as the service takes it.
    /// </summary>
    [DataContract]
    public class RegisterTrexInformation
    {
        [DataMember] public TrexSystemAttributes SystemAttributes { get; set; }
        [DataMember] public TrexSoftware Software { get; set; }
    }

    [DataContract]
    public class TrexSystemAttributes
    {
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string Model { get; set; }
        [DataMember] public string ParentPlatformId { get; set; }
    }

    [DataContract]
    public class TrexSoftware
    {
        [DataMember] public RequestContent[] Applications { get; set; }
    }

    [DataContract]
    public class Response
    {
        [DataMember] public ResponseHeader ResponseHeader { get; set; }
        [DataMember] public ResponsePayLoad ResponsePayLoad { get; set; }
        [DataMember] public ResponseMessage[] ResponseMessages { get; set; }
    }

    [DataContract]
    public class ResponseHeader
    {
        [DataMember] public Guid RequestId { get; set; }
        [DataMember] public Guid ResponseId { get; set; }
        [DataMember] public DateTime ResponseDate { get; set; }
        [DataMember] public bool IsSuccessful { get; set; }
    }

    [DataContract]
    public class ResponsePayLoad
    {
        [DataMember] public ResponseSystemInformation SystemInformation { get; set; }
    }

    [DataContract]
    public class ResponseSystemInformation
    {
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public ResponseContent[] ResponseContents { get; set; }
    }

    [DataContract]
    public class ResponseContent
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string AppId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string Publisher { get; set; }
        [DataMember] public ContentType CloudServicesContentType { get; set; }
        [DataMember] public string ContentLicenseKey { get; set; }
        [DataMember] public int ContentStatus { get; set; }
    }

    /// <summary>
    /// A message of the service: "CFDL" carries a download link in MessageInfo; an error carries
    /// its code and text.
    /// </summary>
    [DataContract]
    public class ResponseMessage
    {
        [DataMember] public string MessageCode { get; set; }
        [DataMember] public string MessageInfo { get; set; }
        [DataMember] public bool IsError { get; set; }
    }

    [DataContract]
    public class FileRequest
    {
        [DataMember] public AuthenticationInformation AuthenticationInformation { get; set; }
        [DataMember] public Guid RequestId { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string ApplicationId { get; set; }
        [DataMember] public string ApplicationName { get; set; }
        [DataMember] public string ApplicationVersion { get; set; }
        [DataMember] public ContentType ContentType { get; set; }
        [DataMember] public int ByteStart { get; set; }
    }

    [DataContract]
    public class ResponseFile
    {
        [DataMember] public Guid RequestId { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public long FileLengthInBytes { get; set; }
        [DataMember] public byte[] ResponseBytes { get; set; }
        [DataMember] public ResponseMessage[] ResponseMessages { get; set; }
    }

    [DataContract]
    public class ContentDeliveryStatusRequest
    {
        [DataMember] public ContentDeliveryStatusType ContentDeliveryStatusType { get; set; }
        [DataMember] public Request Request { get; set; }
    }

    [DataContract]
    public class DeliveryStatusResponse
    {
        [DataMember] public Response Response { get; set; }
    }
}
