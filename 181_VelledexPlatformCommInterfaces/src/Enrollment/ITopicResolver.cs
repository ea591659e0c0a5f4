namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    using System.Collections.Generic;
    using Velledex.PlatformComm.Interfaces.Requests;

    /// <summary>
    /// Topic Resolver Interface
    /// </summary>
    public interface ITopicResolver
    {
        /// <summary>
        /// Queries endpoints for a topic
        /// </summary>
        /// <param name="topic">The topic to query</param>
        /// <returns>Endpoints</returns>
        IEnumerable<EndPoint> GetEndPoints(Topic<string> topic);

        /// <summary>
        /// Queries endpoints for specified platform and topic
        /// </summary>
        /// <param name="platform">The platform identifier</param>
        /// <param name="topic">The Topic to query</param>
        /// <returns>Endpoints</returns>
        IEnumerable<EndPoint> GetApplications(
                    PlatformId platform, Topic<string> topic);
        
        /// <summary>
        /// Queries topics for a given platform
        /// </summary>
        /// <param name="platform">The platform identifier</param>
        /// <returns>Topics</returns>
        IEnumerable<TopicEndPoint> GetTopics(PlatformId platform);
    }
}
