/*
 * Serves enrollment requests on the local platform's endpoint. Each request is dispatched on its
 * topic tag. The handlers read or write records through IEnrollmentStorage and add the local
 * platform's own record from IEnrollmentInfoProvider. The result is then returned with
 * SendResponse. The constructor checks its dependencies and then calls Start, so the receiver
 * serves requests as soon as it is built. Any failure while handling a request leaves as a
 * DataException. Cancelling, pausing and resuming are not supported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Velledex.PlatformComm.Enrollment.Local.Storage;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.Requests;

namespace Velledex.PlatformComm.Enrollment.Local.Management
{
    public sealed class LocalEnrollmentRequestReceiver :
        RequestReceiverBase<EnrollmentRequestData, EnrollmentRequestData>
    {
        #region Fields

        /// <summary>
        /// Persisted enrollment records, queried by platform id and updated by ENROLLMENT_LOCAL
        /// requests.
        /// </summary>
        private readonly IEnrollmentStorage _enrollmentStorage;
        /// <summary>
        /// Supplies the local platform's record, which is built fresh for each request rather than
        /// read from storage.
        /// </summary>
        private readonly IEnrollmentInfoProvider _localEnrollmentInfoProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Registers under the local platform name with four topics; launchPlatComm is passed
        /// straight through to the base constructor.
        /// </summary>
        public LocalEnrollmentRequestReceiver(IEnrollmentStorage enrollmentStorage,
                                              IEnrollmentInfoProvider localEnrollmentInfoProvider,
                                              bool launchPlatComm = true)
            : base(new EndPoint(new PlatformId(PlatformManager.LocalPlatformName),
                   new ApplicationId("ENROLLMENT_LOCAL_REQUEST_RECEIVER")),
                   new[]
                   {
                       new Topic<string>("ENROLLMENT_DATA_REQUEST"),
                       new Topic<string>("ENROLLMENT_ALL_DATA_REQUEST"),
                       new Topic<string>("ENROLLMENT_LOCAL"),
                       new Topic<string>("ENROLLMENT_LOCAL_DATA_REQUEST")
                   },
                   launchPlatComm, false)
        {
            if (enrollmentStorage == null)
            {
                throw new ArgumentNullException("enrollmentStorage");
            }
            if (localEnrollmentInfoProvider == null)
            {
                throw new ArgumentNullException("localEnrollmentInfoProvider");
            }

            _enrollmentStorage = enrollmentStorage;
            _localEnrollmentInfoProvider = localEnrollmentInfoProvider;

            // Called last, after both fields are assigned, because ProcessRequest dereferences
            // them once requests can arrive.
            Start();
        }

        #endregion

        #region Methods

        protected override void ProcessRequest(RequestSpecifier<EnrollmentRequestData> requestSpecifier)
        {
            try
            {
                var requestData = requestSpecifier.TopicRequestData.Data;
                // Stays empty for ENROLLMENT_LOCAL, so a write request is answered with empty
                // data.
                var enrollmentData = new EnrollmentRequestData();

                switch (requestSpecifier.Topic.Tag)
                {
                    case "ENROLLMENT_DATA_REQUEST":
                        {
                            var recordList = new List<EnrollmentRecord>();

                            // The local record always comes first, ahead of any stored records.
                            recordList.Add(_localEnrollmentInfoProvider.Get());
                            // On Windows CE storage is not queried, so the reply holds only the
                            // local record.
                            if (Environment.OSVersion.Platform != PlatformID.WinCE)
                            {
                                // Looks up stored records whose PLATFORM_ID column matches the
                                // requester's platform, taken from the response endpoint rather
                                // than from the request data.
                                var enrollmentRecords =
                                         _enrollmentStorage.GetEnrollmentRecords("PLATFORM_ID",
                                                                                 requestSpecifier.ResponseEndPoint.
                                                                                     Platform.Id);
                                recordList.AddRange(enrollmentRecords);
                            }

                            enrollmentData = new EnrollmentRequestData { EnrollmentRecords = recordList.ToArray() };
                        }

                        break;

                    case "ENROLLMENT_ALL_DATA_REQUEST":
                        {
                            // Drops stored records filed under the local platform name, then
                            // appends the fresh local record. For example, with stored records A,
                            // B and an old local record L0, the reply is [A, B, L].
                            var enrollmentRecords = _enrollmentStorage.GetEnrollmentRecords().
                                                                       Where(r => r.PlatformId.Id != PlatformManager.LocalPlatformName).
                                                                       ToList();
                            enrollmentRecords.Add(_localEnrollmentInfoProvider.Get());

                            enrollmentData = new EnrollmentRequestData { EnrollmentRecords = enrollmentRecords.ToArray() };
                        }
                        break;

                    case "ENROLLMENT_LOCAL_DATA_REQUEST":
                        // Exactly one record is expected, and only its platform id is used as the
                        // lookup key; zero records or several records are rejected.
                        if (requestData.EnrollmentRecords.Length == 1)
                        {
                            var enrollmentRecords =
                                _enrollmentStorage.GetEnrollmentRecords("PLATFORM_ID",
                                                                        requestData.EnrollmentRecords[0].PlatformId.Id);

                            enrollmentData = new EnrollmentRequestData
                            {
                                EnrollmentRecords = enrollmentRecords.ToArray()
                            };
                        }
                        else
                        {
                            throw new NotSupportedException(string.Format("Not supported enrollment request: '{0}'",
                                                                          "ENROLLMENT_LOCAL_DATA_REQUEST"));
                        }
                        break;

                    case "ENROLLMENT_LOCAL":
                        // Stores every incoming record in order; an empty array stores nothing and
                        // still gets a success response.
                        foreach (var record in requestData.EnrollmentRecords)
                        {
                            _enrollmentStorage.SetEnrollmentRecord(record);
                        }
                        break;

                    default:
                        throw new NotSupportedException(string.Format("Not supported topic: '{0}'",
                                                                      requestSpecifier.Topic.Tag));
                }

                // Reached only when the switch completes, so a failed request never gets a success
                // status from here.
                SendResponse(requestSpecifier.Id,
                             new Status(isSuccessful: true),
                             new TopicData<EnrollmentRequestData>(enrollmentData));
            }
            catch (Exception exception)
            {
                // Every failure, including the NotSupportedException cases above, is rethrown as a
                // DataException that keeps only the original message.
                throw new DataException(exception.Message);
            }
        }

        /// <summary>
        /// Cancellation, pausing and resuming all throw, so callers cannot control a request once
        /// it has been sent.
        /// </summary>
        protected override void ProcessCancellation(RequestSpecifier<EnrollmentRequestData> requestSpecifier)
        {
            throw new NotSupportedException();
        }

        protected override void ProcessPausing(RequestSpecifier<EnrollmentRequestData> requestSpecifier)
        {
            throw new NotSupportedException();
        }

        protected override void ProcessResuming(RequestSpecifier<EnrollmentRequestData> requestSpecifier)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
