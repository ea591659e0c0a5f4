/*
 * Defines coded DORDANOR response descriptions and helpers that wrap them in Status results. Each
 * description is a static instance that pairs a numeric string code with display text. ParseCode
 * formats such a pair as "[IPS-DORDANOR:code] description". The SuccessfulMessageData and
 * FailedMessageData overloads put that text, a caller's message, an exception or a list of child
 * Status objects into a Status and set its success flag. The exception overload adds the coded
 * text only for codes starting with 203 or 204. The static fields are not readonly and have
 * setters, so a change to one instance is seen by every later caller.
 */
using System;
using System.Collections.Generic;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Messages
{
    /// <summary>
    /// The constructor passes code to the ResponseMessageContainer base and also keeps it in _code,
    /// which the overridden Code property reads, so Code always returns this class's field.
    /// </summary>
    [Serializable]
    public class DordanorResponseDescription : ResponseMessageContainer
    {
        /// <summary>
        /// Set by the constructor and by the Code setter; setting Code later changes only this
        /// field, not what the base constructor received.
        /// </summary>
        private string _code;
        /// <summary>
        /// Stays null until assigned; each static instance below assigns it in an object
        /// initializer right after construction.
        /// </summary>
        private string _description;

        public DordanorResponseDescription(string code) : base(code)
        {
            this._code = code;
        }

        /// <summary>
        /// Because this is an override, reading Code through a ResponseMessageContainer reference
        /// still returns _code.
        /// </summary>
        public override string Code
        {
            get => _code;
            set => _code = value;
        }

        public override string Description
        {
            get => _description;
            set => _description = value;
        }
    }

    public static class DordanorResponseMessages
    {
        #region Code Constants

        /// <summary>
        /// 10001 is the only code here outside the 2xxxx range; it is the one used by the success
        /// helpers below.
        /// </summary>
        public static DordanorResponseDescription Successful = new DordanorResponseDescription("10001") { Description = "Successful", };

        /// <summary>
        /// Codes 20301 to 20328 all start with 203, so FailedMessageData with a description and an
        /// exception puts their coded text in front of the exception message.
        /// </summary>
        public static DordanorResponseDescription NullOrEmptyRequest = new DordanorResponseDescription("20301") { Description = "Invalid Request.", };

        public static DordanorResponseDescription NullOrEmptyRequestHeader = new DordanorResponseDescription("20302") { Description = "Invalid Request Header.", };

        /// <summary>
        /// 20303 covers the email address and the password both being empty, while 20304 and 20305
        /// name just one of them.
        /// </summary>
        public static DordanorResponseDescription NullOrEmptyRequestAuthentication = new DordanorResponseDescription("20303") { Description = "Empty Email Address or Password.", };
        public static DordanorResponseDescription InvalidRequestAuthenticationUserName = new DordanorResponseDescription("20304") { Description = "Empty Email Address.", };
        public static DordanorResponseDescription InvalidRequestAuthenticationPassword = new DordanorResponseDescription("20305") { Description = "Empty Password.", };

        public static DordanorResponseDescription NullOrEmptyRequestUserContext = new DordanorResponseDescription("20306") { Description = "Invalid Request UserContext.", };
        public static DordanorResponseDescription InvalidRequestUserContextIpAddress = new DordanorResponseDescription("20307") { Description = "Invalid Request IpAddress.", };

        public static DordanorResponseDescription NullOrEmptyRequestPayloadOrSerialNumber = new DordanorResponseDescription("20308") { Description = "Empty Serial Number.", };
        public static DordanorResponseDescription NullOrEmptyRequestPayloadContents = new DordanorResponseDescription("20309") { Description = "Empty Request Content.", };

        /// <summary>
        /// 20310 to 20312 go from the whole response being empty, to its payload, to the payload
        /// contents.
        /// </summary>
        public static DordanorResponseDescription NullOrEmptyResponse = new DordanorResponseDescription("20310") { Description = "Empty Response.", };

        public static DordanorResponseDescription NullOrEmptyResponsePayload = new DordanorResponseDescription("20311") { Description = "Empty Response Payload.", };
        public static DordanorResponseDescription NullOrEmptyResponsePayloadContents = new DordanorResponseDescription("20312") { Description = "Empty Response Payload Contents.", };

        /// <summary>
        /// This description is empty, so ParseCode yields "[IPS-DORDANOR:20313] " with nothing after the
        /// space.
        /// </summary>
        public static DordanorResponseDescription RequestTypeNotSupported = new DordanorResponseDescription("20313") { Description = "", };
        public static DordanorResponseDescription RequestContentTypeNotSupported = new DordanorResponseDescription("20314") { Description = "Request ContentType is not supported.", };
        public static DordanorResponseDescription ResponseContentTypeNotSupported = new DordanorResponseDescription("20315") { Description = "Response ContentType is not supported.", };

        /// <summary>
        /// 20316 reports an activation key that is missing, while 20323 reports one that is present
        /// but invalid.
        /// </summary>
        public static DordanorResponseDescription NullOrEmptyRequestActivationKey = new DordanorResponseDescription("20316") { Description = "Empty Activation Key", };

        public static DordanorResponseDescription InvalidRequestAuthentication = new DordanorResponseDescription("20317") { Description = "Invalid Trex Online Email Address or Password.", };
        public static DordanorResponseDescription UnAuthorizedAuthentication = new DordanorResponseDescription("20318") { Description = "Un Authorized User.", };

        public static DordanorResponseDescription InvalidLicenseKey = new DordanorResponseDescription("20319") { Description = "Invalid License Key.", };

        public static DordanorResponseDescription FailedToDownloadContent = new DordanorResponseDescription("20320") { Description = "Failed to Download content.", };
        public static DordanorResponseDescription FailedToRegisterContent = new DordanorResponseDescription("20321") { Description = "Failed to Register content.", };
        public static DordanorResponseDescription FailedToRegisterPlatform = new DordanorResponseDescription("20322") { Description = "Failed to Register platform.", };
        public static DordanorResponseDescription InvalidActivationKey = new DordanorResponseDescription("20323") { Description = "Invalid Activation Key.", };
        public static DordanorResponseDescription FailedToUpdateContentStatus = new DordanorResponseDescription("20324") { Description = "Failed To Update Content Status.", };
        public static DordanorResponseDescription InvalidPlatform = new DordanorResponseDescription("20325") { Description = "Invalid Platform Serial Number", };

        public static DordanorResponseDescription InvalidContentVersion = new DordanorResponseDescription("20326") { Description = "Invalid Content or Content Version", };
        public static DordanorResponseDescription FailedToGetServiceContract = new DordanorResponseDescription("20327") { Description = "Failed to get platform service contract.", };
        public static DordanorResponseDescription ServiceContractDoesNotExist = new DordanorResponseDescription("20328") { Description = "Service Contract does not exists in DORDANOR for the requested serial number.", };

        /// <summary>
        /// These reuse codes 20370 to 20373 from DordanorLocalRepositoryMessages with different
        /// meanings; read the description as well as the code in logs.
        /// </summary>
        public static DordanorResponseDescription FailedEncryption = new DordanorResponseDescription("20370") { Description = "Encryption Failed.", };
        public static DordanorResponseDescription FailedDecryption = new DordanorResponseDescription("20371") { Description = "Decryption Failed.", };
        public static DordanorResponseDescription FailedSalt = new DordanorResponseDescription("20372") { Description = "Failed To get Salt.", };
        public static DordanorResponseDescription FailedRetry = new DordanorResponseDescription("20373") { Description = "Re-try Failed.", };

        /// <summary>
        /// 20401 to 20403 start with 204, so the exception overload of FailedMessageData also puts
        /// their coded text in front of the exception message.
        /// </summary>
        public static DordanorResponseDescription DordanorCloudServiceNotFound = new DordanorResponseDescription("20401") { Description = "Cannot connect to Trex Online Services.", };
        public static DordanorResponseDescription DordanorCloudServiceTimeout = new DordanorResponseDescription("20402") { Description = "Failed to connect to Trex Online Services.", };
        /// <summary>
        /// ParseCode passes this text as a format argument, not as the format string, so the {0}
        /// placeholder stays literal in its output unless a caller fills it first.
        /// </summary>
        public static DordanorResponseDescription DordanorCloudServiceProcessException = new DordanorResponseDescription("20403") { Description = "Failed to process {0}.\nKindly check with your admin.", };

        /// <summary>
        /// Codes 20481 to 20486 also start with 204 and get the same exception message prefix as
        /// 20401 to 20403.
        /// </summary>
        public static DordanorResponseDescription FailedToLocateRepository = new DordanorResponseDescription("20481") { Description = "Failed to locate repository.", };
        public static DordanorResponseDescription FailedToMoveContent = new DordanorResponseDescription("20482") { Description = "Failed to move content.", };
        public static DordanorResponseDescription FailedToDeletContent = new DordanorResponseDescription("20483") { Description = "Failed to delete content.", };
        public static DordanorResponseDescription FailedToReadContent = new DordanorResponseDescription("20484") { Description = "Failed to read content.", };
        public static DordanorResponseDescription FailedToCreateContent = new DordanorResponseDescription("20485") { Description = "Failed to create content.", };
        public static DordanorResponseDescription FailedToTransformPackage = new DordanorResponseDescription("20486") { Description = "Failed transform package to new revised version.", };

        /// <summary>
        /// Multi-line texts use \n line breaks; they stay embedded in the "[IPS-DORDANOR:code]" string
        /// that ParseCode builds.
        /// </summary>
        public static DordanorResponseDescription OTPSentToUserMobileAndMail = new DordanorResponseDescription("20501") { Description = "Standard login is unavailable.\nA new temporary password was sent to your registered e-mail and mobile number.\n" + "Please login with your new temporary password.", };
        /// <summary>
        /// Codes 205xx start with neither 203 nor 204, so with the exception overload of
        /// FailedMessageData the exception passes through unchanged and this text is not added.
        /// </summary>
        public static DordanorResponseDescription OTPSentToUserMobile = new DordanorResponseDescription("20502") { Description = "Standard login is unavailable.\n" + "A new temporary password was sent to your registered mobile number.", };
        public static DordanorResponseDescription OTPSentToUserMail = new DordanorResponseDescription("20503") { Description = "Standard login is unavailable.\n" + "A new temporary password was sent to your registered e-mail.", };
        public static DordanorResponseDescription OTPExpired = new DordanorResponseDescription("20504") { Description = "Temporary password has expired.\n" + "Another temporary password was sent to your registered e-mail.\n" + "Please login with your new temporary password.", };
        public static DordanorResponseDescription OTPNotRequired = new DordanorResponseDescription("20505") { Description = "Temporary password is no longer required.\n" + "Please login with your standard login.", };
        public static DordanorResponseDescription OTPFailedToSend = new DordanorResponseDescription("20506") { Description = "Standard login is unavailable.\n" + "An Error occurred while sending temporary password to your registered e-mail or mobile number.", };

        #endregion

        #region Public Methods

        /// <summary>
        /// Messagedata for Successful
        /// </summary>
        /// <returns></returns>
        public static Status SuccessfulMessageData() => new Status(ParseCode(Successful), success: true);

        /// <summary>
        /// Messagedata for Successful with Message
        /// </summary>
        /// <returns></returns>
        public static Status SuccessfulMessageData(string successfulMessage) => new Status(successfulMessage, success: true);

        /// <summary>
        /// Messagedata for Successful with data
        /// </summary>
        /// <returns></returns>
        public static Status SuccessfulMessageData(List<Status> data) => new Status(ParseCode(Successful), data: data, success: true);

        /// <summary>
        /// Messagedata for Failed
        /// </summary>
        /// <param name="failedMessage"></param>
        /// <returns></returns>
        public static Status FailedMessageData(string failedMessage) => new Status(failedMessage, success: false);

        /// <summary>
        /// Messagedata for Failed with DordanorResponseDescription
        /// </summary>
        /// <param name="responseDescription"></param>
        /// <returns></returns>
        public static Status FailedMessageData(DordanorResponseDescription responseDescription) => new Status(ParseCode(responseDescription), success: false);

        /// <summary>
        /// Picks between wrapping and passing through by the code's prefix; for 10001 and the 205xx
        /// codes the description is dropped and only the given exception reaches the Status. A null
        /// responseDescription throws, and for a 203 or 204 code so does a null exception, because
        /// its Message is read.
        /// </summary>
        public static Status FailedMessageData(DordanorResponseDescription responseDescription, Exception exception)
        {
            // Examples: 20370 and 20486 match, while 20501 and 10001 do not; the match is on the
            // leading digits only, so any later code starting with 203 or 204 gets the same
            // treatment.
            if (responseDescription.Code.StartsWith("203") || responseDescription.Code.StartsWith("204"))
            {
                // Builds a new Exception with no inner exception, so the original stack trace and
                // type are not kept. Example: code 20401 and message "timeout" gives
                // "[IPS-DORDANOR:20401] Cannot connect to Trex Online Services.-timeout".
                exception = new Exception(ParseCode(responseDescription) + "-" + exception.Message);
            }
            // Both paths end in the Exception overload, so the result always has success false and
            // holds either the new exception or the one passed in.
            return FailedMessageData(exception);
        }
        /// <summary>
        /// Messagedata for Failed with Exception
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static Status FailedMessageData(Exception exception) => new Status(exception, success: false);

        /// <summary>
        /// Messagedata for Failed with data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static Status FailedMessageData(List<Status> data) => new Status(null, data: data, success: false);

        /// <summary>
        /// Parse Code
        /// </summary>
        /// <param name="responseDescription"></param>
        /// <returns></returns>
        public static string ParseCode(DordanorResponseDescription responseDescription)
        {
            // Output form is "[IPS-DORDANOR:code] description", for example "[IPS-DORDANOR:10001]
            // Successful".
            return string.Format("[IPS-DORDANOR:{0}] {1}", responseDescription.Code, responseDescription.Description);
        }

        #endregion
    }
}
