/*
 * Serializable reply to a request. It carries the request's identity and settings through the
 * RequestSpecifierBase copy constructor, plus a required Status and optional result data. Passing
 * a null requestSpecifier throws ArgumentNullException from SpecifierBase, because the copy yields
 * a null UserContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class RequestResult<TTopicResult> : RequestSpecifierBase
    {
        #region Properties

        public Status Status { get; set; }
        public TopicData<TTopicResult> TopicResultData { get; set; }

        #endregion

        #region Constructors

        public RequestResult(RequestSpecifierBase requestSpecifier, Status status, TopicData<TTopicResult> topicResultData)
            :base(requestSpecifier)
        {
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            Status = status;
            // Null is allowed, e.g. for a reply that carries only a status.
            TopicResultData = topicResultData;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public RequestResult()
        {}

        #endregion
    }
}
