/*
 * Sends status requests on the STATUS topic and returns the status payload to the caller
 * synchronously. The constructor calls Start itself, so an instance can serve GetStatus as soon as
 * it is built. GetStatus starts an asynchronous request and then waits on it before unwrapping the
 * result.
 */
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;
using System;

namespace Velledex.PlatformComm.LargeDataTransfer
{
    public class StatusRequestSender : RequestSenderBase<StatusTopicData, StatusTopicResult>, ILargeDataTransferStatus
    {
        private readonly ILog _log;

        public StatusRequestSender(EndPoint localEndPoint)
            : base(localEndPoint, new[] { new Topic<string>("STATUS") }, true, false)
        {
            _log = LogManager.Logger;
            Start();
        }

        public StatusTopicResult GetStatus(RequestSpecifier<StatusTopicData> specifier)
        {
            if (specifier == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("specifier");
            }

            _log.Trace("Requesting the status");
            // No callback or state object is passed, because EndRequest below collects the result
            // directly.
            var asyncOp = BeginRequest(specifier, null, null);
            _log.Trace("The async operation has started");
            var topicResult = EndRequest(asyncOp);
            _log.Trace("The result has been received");

            return topicResult.TopicResultData.Data;
        }
    }
}
