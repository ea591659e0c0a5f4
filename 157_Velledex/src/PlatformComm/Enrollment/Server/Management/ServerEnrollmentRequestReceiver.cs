/*
 * Answers enrollment requests that arrive on the ENROLLMENT topic at a named endpoint on the local
 * platform. The constructor checks the storage, reads the activity period from registry settings
 * and then starts receiving. For each request, ProcessRequest takes the first enrollment record,
 * shifts its timestamp by the management interval, replaces its state with the stored state for
 * that platform ID if one exists, and replies with the record. Cancellation, pausing and resuming
 * throw. A private method marks each record that is not already disconnected, and whose last
 * timestamp is too old, as disconnected and saves it.
 */
using System;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.Requests;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Enrollment.Local.Storage;


namespace Velledex.PlatformComm.Enrollment.Server.Management
{
    [Obsolete]
    public sealed class ServerEnrollmentRequestReceiver : RequestReceiverBase<EnrollmentRequestData, EnrollmentRequestData>
    {
        private readonly IEnrollmentStorage _enrollmentStorage;
        /// <summary>
        /// Allowed inactivity in seconds. It is compared with TotalSeconds and read only once, in
        /// the constructor.
        /// </summary>
        private readonly int _enrollmentActivityPeriod;
        private readonly TimeSpan _managementInterval;

        public ServerEnrollmentRequestReceiver(IEnrollmentStorage enrollmentStorage, bool launchPlatComm = true)
            : base(
                new EndPoint(
                    new PlatformId(PlatformManager.LocalPlatformName),
                    new ApplicationId("ENROLLMENT_SERVER_REQUEST_RECEIVER")),
                new[] { new Topic<string>("ENROLLMENT") }, launchPlatComm, false)
        {
            // A null storage is rejected here, after the base constructor has already run with its
            // endpoint and topic.
            if (enrollmentStorage == null)
            {
                throw new ArgumentNullException("enrollmentStorage");
            }

            // The setting is read once for each instance, so a changed registry value only applies
            // to a receiver created later.
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, false))
            {
                _enrollmentActivityPeriod =
                    settings.ReadValue<int>("008C00D4-DE71-0777-8D91-D92B8D6E4C4A", "EnrollmentActivityPeriod");
            }

            _enrollmentStorage = enrollmentStorage;

            // Start is called after the fields are assigned, so requests handled once receiving
            // begins find the storage already set.
            Start();
        }

        protected override void ProcessRequest(RequestSpecifier<EnrollmentRequestData> requestSpecifier)
        {
            try
            {
                // Only the first record is used. An empty record array throws here, and the catch
                // turns that into an empty reply.
                var platformEnrollmentRecord = requestSpecifier.TopicRequestData.Data.EnrollmentRecords[0];

                var newTimestamp = platformEnrollmentRecord.TimeStamp;
                newTimestamp = newTimestamp.Add(_managementInterval);
                platformEnrollmentRecord.TimeStamp = newTimestamp;

                // If several stored records match, only the first one's state is copied.
                var existingEnrollmentRecords = _enrollmentStorage.GetEnrollmentRecords("PLATFORM_ID",
                    platformEnrollmentRecord.PlatformId.Id);

                if (existingEnrollmentRecords.Length > 0)
                {
                    // уже есть запись о данном ENROLLMENT_NODE, поэтому нужно ответить текущим состоянием из БД
                    // платформа может уже не существовать
                    platformEnrollmentRecord.State = existingEnrollmentRecords[0].State;
                }

                var requestId = requestSpecifier.Id;
                var status = new Status(true);
                // Storage is only read here, never written, so the stored record keeps its old
                // timestamp. The reply repeats the state in Result.
                var enrollmentRequestData =
                    new EnrollmentRequestData
                    {
                        EnrollmentRecords = new[] { platformEnrollmentRecord },
                        Result = platformEnrollmentRecord.State
                    };
                var topicData = new TopicData<EnrollmentRequestData>(enrollmentRequestData);
                SendResponse(requestId, status, topicData);
            }
            catch (Exception)
            {
                // Any failure, including a storage error, still answers the same request ID with a
                // true status. The reply has no records and the default state.
                var requestId = requestSpecifier.Id;
                var status = new Status(true);
                var enrollmentRequestData =
                    new EnrollmentRequestData
                    {
                        EnrollmentRecords = new EnrollmentRecord[0],
                        Result = default(EnrollmentState)
                    };
                var topicData = new TopicData<EnrollmentRequestData>(enrollmentRequestData);
                SendResponse(requestId, status, topicData);
            }
        }

        /// <summary>
        /// Cancelling, pausing and resuming a request are all rejected with NotSupportedException.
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

        /// <summary>
        /// Example: with a period of 60, a record stamped 90 seconds ago exceeds it, so it becomes
        /// Disconnected and is stamped with the current time. One stamped exactly 60 seconds ago
        /// stays as it is.
        /// </summary>
        private void CheckEnrollmentExpirationTime()
        {
            var enrollmentRecords = _enrollmentStorage.GetEnrollmentRecords();

            // The time is taken once, so every record is compared against the same moment.
            var currentTimestamp = SystemTimeProvider.GetSystemTime();

            foreach (var record in enrollmentRecords)
            {
                // Records that are already disconnected are skipped, so their timestamp is not
                // moved forward again.
                if (record.State != EnrollmentState.Disconnected)
                {
                    var inactivityPeriod = currentTimestamp - record.TimeStamp;
                    if (inactivityPeriod.TotalSeconds > _enrollmentActivityPeriod)
                    {
                        record.State = EnrollmentState.Disconnected;
                        record.TimeStamp = currentTimestamp;
                        _enrollmentStorage.SetEnrollmentRecord(record);
                    }
                }
            }
        }
    }
}
