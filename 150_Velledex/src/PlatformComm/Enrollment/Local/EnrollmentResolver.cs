namespace Velledex.PlatformComm.Enrollment.Local
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Velledex.Dragon.Utility.Log;
    using Velledex.PlatformComm.Enrollment.Local.Storage;
    using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
    using Velledex.PlatformComm.Interfaces.Enrollment;
    using Velledex.PlatformComm.Interfaces.Requests;
    using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

    /// <summary>
    /// Local resolver of IP address
    /// </summary>
    public class EnrollmentResolver : IEnrollmentResolver, IEnrolledPlatforms, IPlatformResolver, ITopicResolver
    {
        #region Fields

        /// <summary>
        /// The log
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// Interface to enrollment storage
        /// </summary>
        private readonly IEnrollmentStorage _enrollmentStorage;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enrollmentStorage">
        /// The enrollment Storage.
        /// </param>
        public EnrollmentResolver(IEnrollmentStorage enrollmentStorage)
        {
            // The storage is required up front so that every lookup method can use it without its
            // own null check.
            if (enrollmentStorage == null)
            {
                throw new ArgumentNullException("enrollmentStorage");
            }

            // The logger is taken once here, so every call on this instance logs through the
            // logger current at construction.
            _log = LogManager.Logger;
            _enrollmentStorage = enrollmentStorage;
        }

        /// <summary>
        /// Resolve data from Enrollment Record
        /// </summary>
        /// <param name="keyFrom">Key word to compare with</param>
        /// <param name="valueFrom">Value of the data stored by keyFrom</param>
        /// <param name="keyTo">The key to resolve returning Data</param>
        /// <returns>Collection of data</returns>
        public string[] ResolveData(string keyFrom, string valueFrom, string keyTo)
        {
            #region Parameters validation

            if (keyFrom == null)
            {
                throw new ArgumentNullException("keyFrom");
            }

            if (valueFrom == null)
            {
                throw new ArgumentNullException("valueFrom");
            }

            if (keyTo == null)
            {
                throw new ArgumentNullException("keyTo");
            }

            // Null was rejected above, so this only catches an empty key. The null and empty cases
            // throw different exception types.
            if (string.IsNullOrEmpty(keyFrom))
            {
                throw new ArgumentException("keyFrom");
            }

            if (string.IsNullOrEmpty(valueFrom))
            {
                throw new ArgumentException("valueFrom");
            }

            if (string.IsNullOrEmpty(keyTo))
            {
                throw new ArgumentException("keyTo");
            }

            #endregion

            // Only records whose keyFrom value matches valueFrom in storage are returned. A record
            // that lacks keyTo is skipped silently, so the result can be shorter than the number
            // of matches.
            var records = _enrollmentStorage.GetEnrollmentRecords(keyFrom, valueFrom);
            var resolvedData = new List<string>();

            foreach (var record in records)
            {
                if (record.Data.Values.ContainsKey(keyTo))
                {
                    resolvedData.Add(record.Data.Values[keyTo]);
                }
            }

            // With no matches the result is an empty array, never null. Callers tell "not found"
            // from "ambiguous" by its length.
            return resolvedData.ToArray();
        }

        /// <summary>
        /// Resolve data from Enrollment Record
        /// </summary>
        /// <param name="keyFrom">Key word to compare with</param>
        /// <param name="valueFromSubstring">Value of the data to look for a substring of the data stored by keyFrom</param>
        /// <param name="keyTo">The key to resolve returning Data</param>
        /// <returns>Collection of data</returns>
        public string[] ResolveDataBySubstring(string keyFrom, string valueFromSubstring, string keyTo)
        {
            #region Parameters validation

            if (keyFrom == null)
            {
                throw new ArgumentNullException("keyFrom");
            }

            if (valueFromSubstring == null)
            {
                throw new ArgumentNullException("valueFromSubstring");
            }

            if (keyTo == null)
            {
                throw new ArgumentNullException("keyTo");
            }

            if (string.IsNullOrEmpty(keyFrom))
            {
                throw new ArgumentException("keyFrom");
            }

            if (string.IsNullOrEmpty(valueFromSubstring))
            {
                // The exception names "valueFrom", not this parameter's own name.
                throw new ArgumentException("valueFrom");
            }

            if (string.IsNullOrEmpty(keyTo))
            {
                throw new ArgumentException("keyTo");
            }

            #endregion

            // Every record is loaded and filtered here, because a substring match cannot be pushed
            // down to the storage query.
            var records = _enrollmentStorage.GetEnrollmentRecords();
            var resolvedData = new List<string>();

            foreach (var record in records)
            {
                // The match is ordinal and case-sensitive, anywhere inside the stored value. A
                // record must hold both keyFrom and keyTo to contribute.
                if (record.Data.Values.ContainsKey(keyFrom) && record.Data.Values[keyFrom].Contains(valueFromSubstring) && record.Data.Values.ContainsKey(keyTo))
                {
                    resolvedData.Add(record.Data.Values[keyTo]);
                }
            }

            return resolvedData.ToArray();
        }

        /// <summary>
        /// Get the [all] Enrolled PlatformId(s) 
        /// </summary>
        /// <returns>collection of enrolled Platform Id(s)</returns>
        public IEnumerable<PlatformId> GetEnrolledPlatforms()
        {
            // The query is deferred, so the storage is read each time the result is enumerated,
            // not when this method returns.
            return _enrollmentStorage.GetEnrollmentRecords().Where((r) => r.State == Shared.EnrollmentState.Enrolled).Select((r) => r.PlatformId);
        }

        /// <summary>
        /// Get the Enrolled Platform Id(s) with the specified set of ApplicationId(s) 
        /// </summary>
        /// <param name="appIds">A collection of application Ids</param>
        /// <returns>collection of enrolled Platform Id(s) with all the specified ApplicationId(s)</returns>
        public IEnumerable<PlatformId> GetEnrolledPlatforms(IEnumerable<ApplicationId> appIds)
        {
            var records = _enrollmentStorage.GetEnrollmentRecords();

            List<PlatformId> result = new List<PlatformId>();

            // Enumerate all records
            foreach (var record in records.Where(record => record.State == Shared.EnrollmentState.Enrolled))
            {
                // If TOPICS string not found for enrolled platform, discard this entry
                string topicString;
                // An enrolled record without a TOPICS entry never qualifies, even when appIds is
                // empty.
                if (record.Data.Values.TryGetValue("TOPICS", out topicString))
                {
                    // Check if the topic string contains all the applications ids.
                    var enrolledAppIds = topicString.Split(';').Select(t => t.Split(':')[0]).ToList();
                    if (appIds.All(x => enrolledAppIds.Contains(x.Id)))
                    {
                        result.Add(record.PlatformId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resolve Platform address by platform Name from Enrollment file
        /// </summary>
        /// <param name="platformName">Platform Name that is the Id for resolution of the address</param>
        /// <returns>Collection of all IpEndPoint(s) for the platform name from Platform Enrollment file</returns>
        public IEnumerable<IpEndPoint> ResolvePlatformIp(string platformName)
        {
            #region Parameters validation

            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            // Null is already rejected, so this only rejects the empty name.
            if (string.IsNullOrEmpty(platformName))
            {
                throw new ArgumentException("platformName");
            }
            #endregion

            // The platform name is matched exactly against the PLATFORM_ID value of the stored
            // records.
            string[] data = ResolveData("PLATFORM_ID", platformName, "IP_ADDRESSES");

            // If data.length > 1, throw exception
            if (data.Length > 1)
            {
                // Two records with the same PLATFORM_ID and an address list make the answer
                // ambiguous. The caller gets an exception rather than an arbitrary choice.
                var exceptionMessage = string.Format("EnrollmentResolver. There are more then one platform.IpAddresses with same PlatformId(in Data)={0} in the Enrollment storage", platformName); 
                _log.Error(exceptionMessage);
                throw new InvalidDataException(exceptionMessage);
            }

            List<IpEndPoint> ipEndPointList = new List<IpEndPoint>();

            // If data.length == 1, parse it 
            if (data.Length == 1)
            {
                var ipAddresses = data[0];
                var ipAddressesList = ipAddresses.Split(';'); 
                foreach (var ipAddress in ipAddressesList)
                {
                    // For backward and forward compatibility we ignore empty address at the end of list delimited by ';'
                    // Empty address can be transferred as during serialization \r0\n is added and after Deserialization it becomes empty address
                    if (!string.IsNullOrEmpty(ipAddress))
                    {
                        try
                        {
                            // An entry without ':' makes the [1] index throw, and a non-numeric
                            // port makes int.Parse throw. Both are caught below, so one bad entry
                            // is logged and skipped while the rest are still returned.
                            var address = ipAddress.Split(':')[0];
                            var portString = ipAddress.Split(':')[1];

                            ipEndPointList.Add(new IpEndPoint(address, int.Parse(portString)));
                        }
                        catch (Exception ex)
                        {
                            _log.Error("EnrollmentResolver. Unable to parse IP '{0}' for platform {1}. Error : {2}", ipAddress, platformName, ex);
                        }
                    }
                }
            }
            else
            {
                // An unknown platform is not an error. The caller receives an empty list.
                _log.Info("EnrollmentResolver. Unable to resolve IP for platform {0}", platformName);
            }

            return ipEndPointList;
        }

        /// <summary>
        /// Get all Endpoint instances associated with a topic.
        /// </summary>
        /// <param name="topic">Topic to search for.</param>
        /// <returns>Collection of EndPoint instances for the provided topic.</returns>
        public IEnumerable<EndPoint> GetEndPoints(Topic<string> topic)
        {
            #region Parameters validation
            if (topic == null)
            {
                throw new ArgumentNullException("topic");
            }

            if (topic.Tag == null)
            {
                throw new ArgumentNullException("topic", "topic.Tag");
            }

            if (string.IsNullOrEmpty(topic.Tag))
            {
                throw new ArgumentException("topic.Tag");
            }
            #endregion

            // Enrollment.store is supposed to have more recent records in the beginning of the file,
            // so in order to return most recent IP address for any platform we need to sort
            // enrollment records in descending TimeStamp
            var orderedRecords = _enrollmentStorage.GetEnrollmentRecords().OrderByDescending(r => r.TimeStamp);

            // Enumerate all records to find EndPoints that match the Topic name and StringValue
            List<TopicEndPoint> topicEndPoints = new List<TopicEndPoint>();
            foreach (var record in orderedRecords)
            {
                // Records without PLATFORM_ID or TOPICS are skipped rather than treated as
                // invalid.
                if (record.Data.Values.ContainsKey("PLATFORM_ID"))
                {
                    string platformName = record.Data.Values["PLATFORM_ID"];

                    if (record.Data.Values.ContainsKey("TOPICS"))
                    {
                        var topics = StringToTopics(platformName, record.Data.Values["TOPICS"]);

                        foreach (var topicEndPoint in topics)
                        {
                            // Tags are compared ordinally and case-sensitively. "Status" does not
                            // match "status".
                            if (topic.Tag.Equals(topicEndPoint.Topic.Tag))
                            {
                                topicEndPoints.Add(topicEndPoint);
                            }
                        }
                    }
                }
            }

            return TopicEndPointsToEndPoints(topicEndPoints);
        }

        /// <summary>
        /// Get an IEnumerable of Applications from a Platform Id and Topic.
        /// </summary>
        /// <param name="platform">Platform identifier used to locate Topic string.</param>
        /// <param name="topic">Topic to match for Applications.</param>
        /// <returns>Returns a collection of Applications for the Platform which match the specified topic.</returns>
        public IEnumerable<EndPoint> GetApplications(PlatformId platform, Topic<string> topic)
        {
            #region Parameters validation
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            if (platform.Id == null)
            {
                throw new ArgumentNullException("platform", "platform.Id");
            }

            if (string.IsNullOrEmpty(platform.Id))
            {
                throw new ArgumentException("platform.Id");
            }

            if (topic == null)
            {
                throw new ArgumentNullException("topic");
            }

            if (topic.Tag == null)
            {
                throw new ArgumentNullException("topic", "topic.Tag");
            }

            if (string.IsNullOrEmpty(topic.Tag))
            {
                throw new ArgumentException("topic.Tag");
            }
            #endregion

            // Topics come from the single record for this platform. More than one such record
            // throws below, just as address lookup does.
            string[] data = ResolveData("PLATFORM_ID", platform.Id, "TOPICS");

            // If data.length > 1, throw exception
            if (data.Length > 1)
            {
                var exceptionMessage = string.Format("EnrollmentResolver. There are more than one platform.Topics with same PlatformId(in Data)={0} in the Enrollment storage", platform.Id);
                _log.Error(exceptionMessage);
                throw new InvalidDataException(exceptionMessage);
            }

            List<TopicEndPoint> topicEndPoints = new List<TopicEndPoint>();

            // If data.length == 1, parse it 
            if (data.Length == 1)
            {
                var topicEndPointsList = StringToTopics(platform.Id, data[0]);

                foreach (var topicEndPoint in topicEndPointsList)
                {
                    if (topic.Tag.Equals(topicEndPoint.Topic.Tag))
                    {
                        topicEndPoints.Add(topicEndPoint);
                    }
                }
            }
            else
            {
                // A missing TOPICS entry is logged at trace level only, and the result is an empty
                // collection.
                _log.Trace("EnrollmentResolver. Unable to resolve Topic {0} for platform {1}", topic.Tag, platform.Id);
            }

            return TopicEndPointsToEndPoints(topicEndPoints);
        }

        /// <summary>
        /// Get an IEnumerable of Topics from a Platform Id.
        /// </summary>
        /// <param name="platform">Platform identifier used to locate Topic string.</param>
        /// <returns>Returns a collection of Topics for the Platform.</returns>
        public IEnumerable<TopicEndPoint> GetTopics(PlatformId platform)
        {
            #region Parameters validation
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            if (platform.Id == null)
            {
                throw new ArgumentNullException("platform", "platform.Id");
            }

            if (string.IsNullOrEmpty(platform.Id))
            {
                throw new ArgumentException("platform.Id");
            }
            #endregion

            // This returns every topic of the platform unfiltered. The same rule applies: zero
            // records gives an empty list, and more than one throws.
            string[] data = ResolveData("PLATFORM_ID", platform.Id, "TOPICS");

            // If data.length > 1, throw exception
            if (data.Length > 1)
            {
                var exceptionMessage = string.Format("EnrollmentResolver. There are more than one platform.Topics with same PlatformId(in Data)={0} in the Enrollment storage", platform.Id);
                _log.Error(exceptionMessage);
                throw new InvalidDataException(exceptionMessage);
            }

            List<TopicEndPoint> topicEndPoints = new List<TopicEndPoint>();

            // If data.length == 1, parse it 
            if (data.Length == 1)
            {
                topicEndPoints.AddRange(StringToTopics(platform.Id, data[0]));
            }
            else
            {
                _log.Trace("EnrollmentResolver. Unable to resolve Topic for platform {0}", platform.Id);
            }

            return topicEndPoints;
        }

        #region private and static

        /// <summary>
        /// Convert topic endpoint(s) to enpoint(s).
        /// </summary>
        /// <param name="topicEndPoints">Topic endpoint(s) to convert</param>
        /// <returns>collection of end point(s)</returns>
        private static IEnumerable<EndPoint> TopicEndPointsToEndPoints(IEnumerable<TopicEndPoint> topicEndPoints)
        {
            // The endpoints keep the order of the topic endpoints. An application listed under the
            // same tag twice appears twice.
            var endPoints = new List<EndPoint>();

            foreach (var topicEndPoint in topicEndPoints)
            {
                endPoints.Add(topicEndPoint.EndPoint);
            }

            return endPoints;
        }

        /// <summary>
        /// Converts a string to a collection of TopicEndPoints.
        /// </summary>
        /// <param name="platformName">PlatformId.</param>
        /// <param name="topicsData">String to deserialize.</param>
        /// <returns>The list of TopicEndPoints.</returns>
        public static IEnumerable<TopicEndPoint> StringToTopics(string platformName, string topicsData)
        {
            List<TopicEndPoint> topicEndPoints = new List<TopicEndPoint>();
            // The expected form is "applicationId:tag" entries ending in ';'. For example,
            // "App1:Status;App2:Alarm;" yields two TopicEndPoints for platformName. The topicsData
            // argument must not be null, because Split is called on it directly.
            var topicStrings = topicsData.Split(';');

            foreach (var topicString in topicStrings)
            {
                // For backward and forward compatibility we ignore empty address at the end of list delimited by ';'
                // Empty address can be transferred as during serialization \r0\n is added and after Deserialization it becomes empty address
                if (!string.IsNullOrEmpty(topicString))
                {
                    try
                    {
                        // Only the first two ':'-separated parts are used. "A:B:C" gives
                        // application "A" and tag "B", and the rest is dropped.
                        var applicationId = topicString.Split(':')[0];
                        var topicTag = topicString.Split(':')[1];

                        topicEndPoints.Add(new TopicEndPoint(new EndPoint(new PlatformId(platformName), new ApplicationId(applicationId)), new Topic<string>(topicTag)));
                    }
                    catch (Exception ex)
                    {
                        // This method is static and has no instance logger, so it logs through
                        // LogManager directly. A malformed entry is skipped and does not abort the
                        // whole list.
                        LogManager.Logger.Error("EnrollmentResolver. Unable to parse Topic '{0}'. Error : {1}", topicString, ex);
                    }
                }
            }

            return topicEndPoints;
        }

        /// <summary>
        /// This method serializes a collection of TopicEndPoints into a string representation.
        /// </summary>
        /// <param name="topics">Collection of TopicEndPoints.</param>
        /// <returns>Returned string.</returns>
        public static string TopicsToString(IEnumerable<TopicEndPoint> topics)
        {
            #region Parameters validation
            if (topics == null)
            {
                throw new ArgumentNullException("topics");
            }
            #endregion

            // This is the inverse of StringToTopics. Each entry is written as "id:tag;" with a
            // trailing ';', and an empty collection gives an empty string. Ids or tags containing
            // ':' or ';' will not parse back the same.
            string output = string.Empty;
            foreach (var t in topics)
                output += string.Format("{0}:{1};", t.EndPoint.Application.Id, t.Topic.Tag);
            return output;
        }

        #endregion
    }
}
