/*
 * Counts pending request messages in local message storage that match a set of topic end points.
 * The end points are reduced to three filter lists: platform ids, application ids and topic tags.
 * An empty list matches everything. Every stored header is tested against all three lists, and
 * removal is not handled here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.PlatformComm.Requests
{

    public class LocalRequestManager : ILocalRequestManager
    {
        private readonly IMessageStorage _messageStorage;

        public LocalRequestManager(IMessageStorage messageStorage)
        {
            if(messageStorage == null)
                throw new ArgumentNullException("messageStorage");

            _messageStorage = messageStorage;
        }
        

        /// <summary>
        /// The ids found by QueryMessageIds are discarded and only their number is returned. The
        /// sequence is enumerated once into an array.
        /// </summary>
        public int QueryRequests(IEnumerable<TopicEndPoint> topicEndPoints)
        {
            return QueryMessageIds(topicEndPoints.ToArray()).Length;
        }


        /// <summary>
        /// Always throws, whatever the argument.
        /// </summary>
        public int RemoveRequests(IEnumerable<TopicEndPoint> topicEndPoints)
        {
            throw new NotSupportedException("Use 'LocalRequestManagerSender' class instead of this");
        }
        

        private string[] QueryMessageIds(TopicEndPoint[] topicsEndPoints)
        {
            // End points with a null EndPoint or Platform add nothing, and repeated platform ids
            // collapse to one entry.
            List<string> platforms = (from te in topicsEndPoints
                                      where te.EndPoint != null && te.EndPoint.Platform != null
                                      select te.EndPoint.Platform.Id).Distinct().ToList();
            // A lone empty id or the Any id becomes an empty list, which the final query treats as
            // no platform filter. For example, a single end point with PlatformId.Any matches
            // headers for every server. If Any appears next to other ids, it stays as an ordinary
            // value.
            if (platforms.Count == 1)
            {
                if (string.IsNullOrEmpty(platforms[0]) || StringExtensions.CmpCase(platforms[0], PlatformId.Any.Id))
                    platforms.Clear();
            }

            List<string> applications = (from te in topicsEndPoints
                                         where te.EndPoint != null && te.EndPoint.Application != null
                                         select te.EndPoint.Application.Id).Distinct().ToList();
            // Same wildcard rule as for platforms, using ApplicationId.Any.
            if (applications.Count == 1)
            {
                if (string.IsNullOrEmpty(applications[0]) || StringExtensions.CmpCase(applications[0], ApplicationId.Any.Id))
                    applications.Clear();
            }

            // Topics are de-duplicated by Tag through CmpCase, so two Topic objects with equal
            // tags count once.
            List<Topic<string>> topics = (from te in topicsEndPoints
                                             where te.Topic != null
                                             select te.Topic).Distinct(new Velledex.Dragon.Utility.Comparer<Topic<string>>((t1, t2) => t1.Tag.CmpCase(t2.Tag))).ToList();
            // A single topic with an empty tag means any topic.
            if (topics.Count == 1 && string.IsNullOrEmpty(topics[0].Tag))
                topics.Clear();


            // Headers are matched on destination server and application. Topics are checked
            // through the base handler's task check, which is given the begin and end request
            // suffixes.
            return (from h in _messageStorage.GetHeaders()
                    where (!platforms.Any() || platforms.Contains(h.DestinationAddress.Server)) &&
                          (!applications.Any() || applications.Contains(h.DestinationAddress.Application)) &&
                          (!topics.Any() || RequestHandlerBase.IsMessageTaskSupported(h, topics, new List<string>
                          {
                              "_REQUEST_BEGIN",
                              "_REQUEST_END"
                          }))
                    select h.Id).ToArray();
        }
    }
}
