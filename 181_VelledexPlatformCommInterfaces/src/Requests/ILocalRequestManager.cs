namespace Velledex.PlatformComm.Interfaces.Requests
{
    using System.Collections.Generic;

    /// <summary>
    /// Local Request Manager Interface
    /// </summary>
    public interface ILocalRequestManager
    {
        /// <summary>
        /// Queries the requests.
        /// </summary>
        /// <param name="topicEndPoints">Collection of TopicEndPoints</param>
        int QueryRequests(IEnumerable<TopicEndPoint> topicEndPoints);

        /// <summary>
        /// Removes the requests
        /// </summary>
        /// <param name="topicEndPoints">Collection of TopicEndPoints</param>
        int RemoveRequests(IEnumerable<TopicEndPoint> topicEndPoints);
    }
}
