/*
 * Pairs an endpoint with a topic whose type parameter is string, as one record for topic storage.
 */
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Enrollment.Local.Storage
{
    public class TopicRecord
    {
        public EndPoint EndPoint { get; set; }
        public Topic<string> Topic { get; set; }

        /// <summary>
        /// The constructor checks neither argument for null, and both properties stay settable
        /// afterwards.
        /// </summary>
        public TopicRecord(EndPoint endPoint,Topic<string> topic)
        {
            EndPoint = endPoint;
            Topic = topic;
        }
    }
}
