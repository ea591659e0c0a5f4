using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    /// Helper class to create enrollment related request
    /// </summary>
    public static class EnrollmentSpecifierBuilder
    {
        /// <summary>
        /// Default delivery timeout
        /// </summary>
        public const int DefaultDeliveryTimeout = 20000;
      
        /// <summary>
        /// Build a enrollment request specifier that must be delivered by
        /// the platform publishing the same.
        /// <param name="localEnrollmentInformation"> local enrollment information </param>
        /// </summary>
        public static RequestSpecifier<EnrollmentRequestData> BuildEnrollmentRequest(EnrollmentRecord localEnrollmentInformation)
        {
            // The local record travels as the only element of EnrollmentRecords; a null argument
            // still yields a one-element array holding null.
            var td = new TopicData<EnrollmentRequestData>
                (
                    new EnrollmentRequestData {EnrollmentRecords = new [] {  localEnrollmentInformation }}
                );

            // Addressed to PlatformId.Any and the server receiver, unlike the other builders,
            // which target the given platform's local receiver.
            var requestSpecifier = new RequestSpecifier<EnrollmentRequestData>
            (
                new Topic<string>("ENROLLMENT"), 
                td, //The actual message is the platform fingerprint itself
                new EndPoint(PlatformId.Any, new ApplicationId("ENROLLMENT_SERVER_REQUEST_RECEIVER")),
                new UserContext(),
                RequestDeliveryConnectionType.AllConnectionTypes,
                0,
                RequestDeliveryType.AtLeastOnce//I want this message to be sent to others
            );
            
            // Overrides the AtLeastOnce passed to the constructor, so every specifier from this
            // class ends up Verified.
            requestSpecifier.DeliveryType = RequestDeliveryType.Verified;
            // 20000, the shared default; only BuildEnrollmentDataRequest lets the caller choose
            // another value.
            requestSpecifier.DeliveryTimeout = DefaultDeliveryTimeout;//I want someone to consume this message by the platform XYZ            

            return requestSpecifier;
        }

        /// <summary>
        /// Builds a enrollment request specifier that will be used to request enrollment data (platform fingerprint list.
        /// Request must be sent to "any" platform, thus the destination platform must be passed in the
        /// <param name="requestPlatformId"><see cref="PlatformId"/> of platform which will receive the
        /// current platform data list; request</param>
        /// <param name="allData"> True, receive all data; False, only active platform data</param>
        /// <param name="timeout">Default timeout</param>
        /// </summary>
        public static RequestSpecifier<EnrollmentRequestData> BuildEnrollmentDataRequest(PlatformId requestPlatformId, bool allData = true, int timeout = DefaultDeliveryTimeout)
        {
            // No records are sent; the topic alone tells the receiver what is wanted.
            var td = new TopicData<EnrollmentRequestData>
                (
                    new EnrollmentRequestData { EnrollmentRecords = new EnrollmentRecord[0] }//Empty array, nothing to be sent
                );

            // allData true picks ENROLLMENT_ALL_DATA_REQUEST, false picks ENROLLMENT_DATA_REQUEST;
            // the receiving application is the same for both.
            var requestSpecifier = new RequestSpecifier<EnrollmentRequestData>
                (
                    new Topic<string>(allData ? "ENROLLMENT_ALL_DATA_REQUEST" : "ENROLLMENT_DATA_REQUEST"), 
                    td, 
                    new EndPoint(requestPlatformId, new ApplicationId("ENROLLMENT_LOCAL_REQUEST_RECEIVER")),
                    new UserContext(),
                    RequestDeliveryConnectionType.AllConnectionTypes,
                    0,
                    RequestDeliveryType.AtLeastOnce//I want this message to be sent to others
                );

            requestSpecifier.DeliveryType = RequestDeliveryType.Verified;
            // Caller-supplied; it falls back to DefaultDeliveryTimeout when omitted.
            requestSpecifier.DeliveryTimeout = timeout;//I want someone to consume this message by the platform XYZ            

            return requestSpecifier;

        }

        /// <summary>
        /// Builds a enrollment request specifier that will be used tp edit a local platform enrollment
        /// data entry (we do not need to deal with "remote", but we need to be able to deal with language changes
        /// in the local application.
        /// Request must be sent to current platform, thus the current destination platform must be passed in the
        /// <param name="requestPlatformId">Platform id</param>
        /// <param name="record">Enrollment record to be set</param>
        /// </summary>
        public static RequestSpecifier<EnrollmentRequestData> BuildSetEnrollmentRecordRequest(PlatformId requestPlatformId, EnrollmentRecord record)
        {
            // Exactly one record, passed as given; a null record becomes a one-element array
            // holding null.
            var td = new TopicData<EnrollmentRequestData>
                (
                    new EnrollmentRequestData { EnrollmentRecords = new EnrollmentRecord[]{ record } }
                );

            // Same receiving application as the data request builders; the topic name separates a
            // set from a get.
            var requestSpecifier = new RequestSpecifier<EnrollmentRequestData>
                (
                    new Topic<string>("ENROLLMENT_LOCAL"),
                    td,
                    new EndPoint(requestPlatformId, new ApplicationId("ENROLLMENT_LOCAL_REQUEST_RECEIVER")),
                    new UserContext(),
                    RequestDeliveryConnectionType.AllConnectionTypes,
                    0,
                    RequestDeliveryType.AtLeastOnce//I want this message to be sent to others
                );

            // No DeliveryTimeout is assigned here, unlike the other three builders.
            requestSpecifier.DeliveryType = RequestDeliveryType.Verified;

            return requestSpecifier;
        }

        /// <summary>
        /// Builds a enrollment request specifier that will be used to request local platform enrollment
        /// data by a remote platform.
        /// Request must be send to current platform, thus the current destination platform must be passed in the
        /// <param name="requestPlatformId">Platform id</param>
        /// <param name="filterPlatformId"><see cref="PlatformId"/> of platform which will receive the
        /// enrollment records filter with the enrollment records request</param>
        /// </summary>        
        public static RequestSpecifier<EnrollmentRequestData> BuildGetEnrollmentRecordsRequest(PlatformId requestPlatformId, PlatformId filterPlatformId)
        {                      
            // The (object) cast makes this a reference null check that skips any == overload on
            // PlatformId. Null sends an empty array; otherwise one record whose only set field is
            // PlatformId, so State is None, TimeStamp is DateTime.MinValue and Data is null.
            var td = new TopicData<EnrollmentRequestData>
                (
                    new EnrollmentRequestData {EnrollmentRecords = (object)filterPlatformId != null ? new[] {new EnrollmentRecord {PlatformId = filterPlatformId}} : new EnrollmentRecord[0] }//Request only a single record by specifying the PlatformId
                );
          
            var requestSpecifier = new RequestSpecifier<EnrollmentRequestData>
                (
                    new Topic<string>("ENROLLMENT_LOCAL_DATA_REQUEST"),
                    td,
                    new EndPoint(requestPlatformId, new ApplicationId("ENROLLMENT_LOCAL_REQUEST_RECEIVER")),
                    new UserContext(),
                    RequestDeliveryConnectionType.AllConnectionTypes,
                    0,
                    RequestDeliveryType.AtLeastOnce//I want this message to be sent to others
                );
       
            requestSpecifier.DeliveryType = RequestDeliveryType.Verified;
            requestSpecifier.DeliveryTimeout = DefaultDeliveryTimeout;//I want someone to consume this message by the platform XYZ            

            return requestSpecifier;
        }
    }
}
