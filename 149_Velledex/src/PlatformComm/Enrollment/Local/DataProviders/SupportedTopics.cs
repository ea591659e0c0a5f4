using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.Enrollment.Shared;
using log = Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using ELS = Velledex.PlatformComm.Enrollment.Local.Storage;
using System.Collections.Generic;
using System;

namespace Velledex.PlatformComm.Enrollment.Local.DataProviders
{
    /// <summary>
    /// Lets applications add or remove the topics offered by the local platform, stored as the
    /// TOPICS value of the local enrollment record.
    /// </summary>
    public class SupportedTopics : ISupportedTopics
    {
        #region Members
        private static readonly log.ILog Log = log.LogManager.Logger;

        private readonly ELS.IEnrollmentStorage _enrollmentStorage;
        private readonly EnrollmentInfoProvider _enrollmentInfoProvider;
        #endregion

        #region Constructors and Factory Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="SupportedTopics"/> class.
        /// </summary>
        /// <param name="enrollmentStorage">The enrollment storage.</param>
        /// <exception cref="System.ArgumentNullException">enrollmentStorage</exception>
        public SupportedTopics(ELS.IEnrollmentStorage enrollmentStorage)
        {
            if (enrollmentStorage == null)
                throw new ArgumentNullException("enrollmentStorage");

            _enrollmentStorage = enrollmentStorage;

            _enrollmentInfoProvider = new EnrollmentInfoProvider(enrollmentStorage);
            // The common provider is what fills TOPICS and the other platform values into the
            // record read by Publish and Unpublish.
            _enrollmentInfoProvider.AddProvider(new CommonEnrollmentDataProvider(enrollmentStorage));
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Publishes the specified application.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="topics">The topics.</param>
        public void Publish(ApplicationId application, IEnumerable<Topic<string>> topics)
        {
            // Read, merge and save must happen under one lock or concurrent calls would overwrite
            // each other's topics.
            lock (_enrollmentStorage)
            {
                // transform topics into dictionary, key will be topic's tag
                Dictionary<string, TopicEndPoint> supportedTopics = new Dictionary<string, TopicEndPoint>();
                foreach (Topic<string> topic in topics)
                {
                    // Topics are keyed by tag; two new topics with the same tag make Add throw
                    // before anything is saved.
                    supportedTopics.Add(topic.Tag, new TopicEndPoint(new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), application), topic));
                }

                // get local enrollment record
                EnrollmentRecord local = _enrollmentInfoProvider.Get();

                // check if there is an old set of topics in the local enrollment record
                if (local.Data.Values.ContainsKey("TOPICS"))
                {
                    // if there is, transform it, remove it from the enrollment record
                    IEnumerable<TopicEndPoint> oldTopics = EnrollmentResolver.StringToTopics(PlatformManager.LocalPlatformName,
                        local.Data.Values["TOPICS"]);
                    // TOPICS is removed before the merged string is added back, since Add would
                    // throw on an existing key.
                    local.Data.Values.Remove("TOPICS");

                    // add old topics into the result topics dictionary
                    foreach (TopicEndPoint oldTopic in oldTopics)
                    {
                        // if topic tag already exists in the dictionary, keep the new one
                        if (false == supportedTopics.ContainsKey(oldTopic.Topic.Tag))
                            supportedTopics.Add(oldTopic.Topic.Tag, oldTopic);

                    }
                }

                // add topics string to the local enrollment record
                local.Data.Values.Add("TOPICS", EnrollmentResolver.TopicsToString(supportedTopics.Values));

                // save record to the enrollment storage
                _enrollmentStorage.SetEnrollmentRecord(local);
            }
        }

        /// <summary>
        /// Unpublishes the specified application.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="topics">The topics.</param>
        public void Unpublish(ApplicationId application, IEnumerable<Topic<string>> topics)
        {
            // Same lock as Publish so an unpublish cannot be lost between read and save.
            lock (_enrollmentStorage)
            {
                // make mutable list of topics
                List<Topic<string>> topicsToUnpublish = new List<Topic<string>>(topics);

                // create new set of topics to publish
                List<TopicEndPoint> topicsToKeep = new List<TopicEndPoint>();

                // get local enrollment record
                EnrollmentRecord local = _enrollmentInfoProvider.Get();

                // check if there is an old set of topics in the local enrollment record
                if (local.Data.Values.ContainsKey("TOPICS"))
                {
                    // if there is, transform it, remove it from the enrollment record
                    IEnumerable<TopicEndPoint> oldTopics = EnrollmentResolver.StringToTopics(PlatformManager.LocalPlatformName,
                        local.Data.Values["TOPICS"]);
                    // Removed so the filtered list can be added under the same key.
                    local.Data.Values.Remove("TOPICS");

                    // from each old topics
                    foreach (TopicEndPoint oldTopic in oldTopics)
                    {
                        // if it contains in the list of topics to unpublish, don't add it into the set, otherwise add it
                        bool addOldTopic = true;
                        foreach (Topic<string> topicToUnpublish in topicsToUnpublish)
                        {
                            // Matching is by tag only; the application argument is not compared,
                            // so a tag is removed whichever application published it.
                            if (oldTopic.Topic.Tag.Equals(topicToUnpublish.Tag))
                            {
                                addOldTopic = false;
                                break;
                            }
                        }

                        // Without a stored TOPICS value the list stays empty and an empty topic
                        // string is saved.
                        if (addOldTopic)
                            topicsToKeep.Add(oldTopic);
                    }
                }

                // add topics string to the local enrollment record
                local.Data.Values.Add("TOPICS", EnrollmentResolver.TopicsToString(topicsToKeep));

                // save record to the enrollment storage
                _enrollmentStorage.SetEnrollmentRecord(local);
            }
        }
        #endregion
    }
}
