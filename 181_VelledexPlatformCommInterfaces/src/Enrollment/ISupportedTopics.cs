namespace     Velledex.PlatformComm.Interfaces.Enrollment
{
    using System.Collections.Generic;
    using Velledex.PlatformComm.Interfaces.Requests;

    /// <summary>
    /// Supported topics Interface
    /// </summary>
    public interface ISupportedTopics
    {
        /// <summary>
        /// Publishes the topics
        /// </summary>
        /// <param name="application">The application identifier</param>
        /// <param name="topics">The topics</param>
        void Publish(
            ApplicationId application,
            IEnumerable<Topic<string>> topics);

        /// <summary>
        /// Unpublishes the topics
        /// </summary>
        /// <param name="application">The application identifier</param>
        /// <param name="topics">The topics</param>
        void Unpublish(
            ApplicationId application,
            IEnumerable<Topic<string>> topics);
    }
}
