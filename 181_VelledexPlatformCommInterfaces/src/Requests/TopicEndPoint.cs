/*
 * Pairs an endpoint with a topic. Nothing is validated, so either can be null, and the private
 * setters fix both once the constructor runs.
 */
using System;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    public class TopicEndPoint
    {
        #region Constructors

        public TopicEndPoint(EndPoint endPoint, Topic<String> topic)
        {
            Topic = topic;
            EndPoint = endPoint;
        }
        #endregion

        #region Properties/Variables/...

        #region Public

        public EndPoint EndPoint { get; private set; }
        public Topic<String> Topic { get; private set; }

        #endregion

        #endregion
    }
}
