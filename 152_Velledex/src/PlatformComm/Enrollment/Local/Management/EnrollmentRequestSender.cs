/*
 * Acts as a client of the local enrollment service over the platform messaging layer. Every
 * operation is turned into a request specifier by EnrollmentSpecifierBuilder and sent through the
 * base request sender on an endpoint bound to the local platform. BeginEnrollment and
 * BeginEnrollmentDataRequest hand back the pending operation. The storage methods (Get,
 * GetEnrollmentRecords, SetEnrollmentRecord) pass that operation straight to EndRequest and then
 * read EnrollmentRecords from the result. BeginEnrollment gets the record it sends from an
 * IEnrollmentInfoProvider, which is this instance itself unless another provider is injected.
 */
namespace Velledex.PlatformComm.Enrollment.Local.Management
{
    #region Imports

    using System;
    using System.IO;
    using Velledex.Dragon.Utility;
    using Velledex.PlatformComm.Enrollment.Shared;
    using Velledex.PlatformComm.Enrollment.Local.Storage;
    using Velledex.PlatformComm.Interfaces.Requests;
    using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
    using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
    using StringExtensions = Velledex.Dragon.Utility.StringExtensions;


    #endregion

    public class EnrollmentRequestSender: Velledex.PlatformComm.Requests.RequestSenderBase<EnrollmentRequestData, EnrollmentRequestData>,
        IEnrollmentStorage, IEnrollmentInfoProvider
    {
        /// <summary>
        /// 20 000 ms, so a data request that names no timeout waits 20 seconds.
        /// </summary>
        private const int DefaultRequestTimeoutMs = 20000;

        /// <summary>
        /// When this holds the instance itself, BeginEnrollment first runs Get, a full data request
        /// round trip, before the enrollment request is sent.
        /// </summary>
        private readonly IEnrollmentInfoProvider _enrollmentInfoProvider;

        #region Constructors

        /// <summary>
        /// Sends as application "ENROLLMENT_REQUEST_SENDER" unless appId is given, and registers
        /// five enrollment topics with the base sender. The final false is passed to the base
        /// constructor, and Start is then called at the end of this constructor.
        /// </summary>
        public EnrollmentRequestSender(bool launchPlatComm = true, string appId = null): base(
            new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId(appId ?? "ENROLLMENT_REQUEST_SENDER")),
            new[]
            {
                new Topic<string>("ENROLLMENT"),
                new Topic<string>("ENROLLMENT_DATA_REQUEST"),
                new Topic<string>("ENROLLMENT_ALL_DATA_REQUEST"),
                new Topic<string>("ENROLLMENT_LOCAL"),
                new Topic<string>("ENROLLMENT_LOCAL_DATA_REQUEST")
            }, launchPlatComm, false)
        {
            _enrollmentInfoProvider = this; // Use itself by default
            // RequestPlatformId must be assigned before Start so that storage calls made right
            // after construction already target the local platform.
            RequestPlatformId = new PlatformId(PlatformManager.LocalPlatformName);
            base.Start(); // Need to be called explicitly if auto-start is off
        }

        /// <summary>
        /// Same endpoint and topics as the other constructor, except that enrollment records for
        /// BeginEnrollment come from the given provider.
        /// </summary>
        public EnrollmentRequestSender(IEnrollmentInfoProvider enrollmentInfoProvider, bool launchPlatComm = true, string appId = null): base(
            new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId(appId ?? "ENROLLMENT_REQUEST_SENDER")),
            new[]
            {
                new Topic<string>("ENROLLMENT"),
                new Topic<string>("ENROLLMENT_DATA_REQUEST"),
                new Topic<string>("ENROLLMENT_ALL_DATA_REQUEST"),
                new Topic<string>("ENROLLMENT_LOCAL"),
                new Topic<string>("ENROLLMENT_LOCAL_DATA_REQUEST")
            }, launchPlatComm, false)
        {
            _enrollmentInfoProvider = enrollmentInfoProvider;
            RequestPlatformId = new PlatformId(PlatformManager.LocalPlatformName);
            base.Start(); // Need to be called explicitly if auto-start is off
        }

        #endregion


        /// <summary>
        /// Platform whose records Get, GetEnrollmentRecords and SetEnrollmentRecord request. It can
        /// be reassigned after construction to target another platform.
        /// </summary>
        public PlatformId RequestPlatformId { get; set; }

        /// <summary>
        /// Sends the begin enrollment request to Enrollment Local service.
        /// </summary>
        /// <param name="callback">The callback to call when the request is processed and enrollment
        /// is complete.</param>
        public IAsyncOperation BeginEnrollment(AsyncOperationCallback callback)
        {
            // With the default provider this is a blocking call to Get, so any failure there, such
            // as an empty store, throws before any enrollment request goes out.
            EnrollmentRecord record = _enrollmentInfoProvider.Get();
            RequestSpecifier<EnrollmentRequestData> enrollRequestSpecifier = EnrollmentSpecifierBuilder.BuildEnrollmentRequest(record);

            return base.BeginRequest(enrollRequestSpecifier, callback, null);
        }

        /// <summary>
        /// Sends the data request to Enrollment Local service.
        /// </summary>
        /// <param name="platformId">Platform id which is configured for enrollment by user/client.</param>
        public IAsyncOperation BeginEnrollmentDataRequest(PlatformId platformId, AsyncOperationCallback callback, bool allData = true,
            Object state = null, int timeout = DefaultRequestTimeoutMs)
        {
            // allData and timeout are only passed through into the specifier; this class does not
            // interpret them.
            var enrollRequestSpecifier = EnrollmentSpecifierBuilder.BuildEnrollmentDataRequest(platformId, allData, timeout);

            return base.BeginRequest(enrollRequestSpecifier, callback, state);
        }

        #region IEnrollmentStorage

        public EnrollmentRecord Get()
        {
            // allData is false and no callback is given; the operation is ended on the next line
            // to obtain its result.
            IAsyncOperation incomingRequest = BeginEnrollmentDataRequest(RequestPlatformId, null, false);

            RequestResult<EnrollmentRequestData> result = EndRequest(incomingRequest);
            // An empty record array for RequestPlatformId is treated as an error. When several
            // records come back, only the first is returned.
            if (result.TopicResultData.Data.EnrollmentRecords.Length == 0)
            {
                string message = String.Format("EnrollmentRequestSender. There are less than one platform with the PlatformId={0} in the Enrollment storage", RequestPlatformId);
                throw new InvalidDataException(message);
            }

            return result.TopicResultData.Data.EnrollmentRecords[0];
        }

        public EnrollmentRecord[] GetEnrollmentRecords()
        {
            // Same request as Get, but with allData left at its default of true, and the whole
            // array is returned without a check for emptiness.
            IAsyncOperation incomingRequest = BeginEnrollmentDataRequest(RequestPlatformId, null);

            RequestResult<EnrollmentRequestData> result = EndRequest(incomingRequest);
            return result.TopicResultData.Data.EnrollmentRecords;
        }

        public EnrollmentRecord[] GetEnrollmentRecords(string filterKey, string filterValue)
        {
            // Only the "PLATFORM_ID" key, as matched by the Cmp extension, is accepted. Any other
            // key throws before a request is sent.
            if (!filterKey.Cmp("PLATFORM_ID"))
            {
                throw new NotSupportedException(String.Format("Not supported filter key: '{0}'", filterKey));
            }

            // The request is still addressed via RequestPlatformId, while filterValue becomes the
            // PlatformId whose records are asked for.
            var specifier = EnrollmentSpecifierBuilder.BuildGetEnrollmentRecordsRequest(RequestPlatformId, new PlatformId(filterValue));
            IAsyncOperation incomingRequest = BeginRequest(specifier, null, null);
            RequestResult<EnrollmentRequestData> result = EndRequest(incomingRequest);

            return result.TopicResultData.Data.EnrollmentRecords;
        }

        public void SetEnrollmentRecord(EnrollmentRecord record)
        {
            RequestSpecifier<EnrollmentRequestData> specifier = EnrollmentSpecifierBuilder.BuildSetEnrollmentRecordRequest(RequestPlatformId, record);

            IAsyncOperation incomingRequest = BeginRequest(specifier, null, null);
            // The result is discarded; EndRequest is called to complete the set operation before
            // the method returns.
            EndRequest(incomingRequest);
        }

        #endregion
    }
}
