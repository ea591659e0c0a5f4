/*
 * Sends file-transfer requests on a single "TRANSFER" topic through the RequestSenderBase request
 * machinery and exposes them as the begin/end, pause, resume and cancel operations of
 * ILargeDataTransfer. Construction sets the logger, fills a whitelist of file extensions and then
 * starts the sender. Except on Windows CE, BeginTransfer refuses any file bound for a platform
 * whose id begins with "Trex" unless its extension is on the whitelist. The other operations take
 * the async handle returned by BeginTransfer, reject null, log, and pass it to the matching
 * base-class call; EndTransfer returns the result data.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.Requests;

namespace Velledex.PlatformComm.LargeDataTransfer
{
    public class TransferRequestSender : RequestSenderBase<TransferTopicData,
        LargeDataTransferResult>, ILargeDataTransfer
    {
        private readonly ILog _log;
        /// <summary>
        /// Holds lower-case extensions including the leading dot, matched against the lower-cased
        /// end of the file name; it is only consulted for Trex destinations.
        /// </summary>
        private readonly List<string> _fileExtensionWhiteList = new List<string>();

        /// <summary>
        /// Builds a local endpoint from the local platform name and the given application id, then
        /// chains to the endpoint constructor, which already fills the whitelist and starts the
        /// sender.
        /// </summary>
        public TransferRequestSender(string appId)
            : this(new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId(appId)))
        {
            InitializeFileExtensionWhiteList();
        }

        /// <summary>
        /// The Count check turns a second call into a no-op, so the call made here after the
        /// chained constructor has run adds no duplicate entries.
        /// </summary>
        private void InitializeFileExtensionWhiteList()
        {
            if (_fileExtensionWhiteList.Count == 0)
            {
                _fileExtensionWhiteList.Add(".plcmlmf");
                _fileExtensionWhiteList.Add(".xml");
                _fileExtensionWhiteList.Add(".cmspkg");
                _fileExtensionWhiteList.Add(".ftuprofile");
                _fileExtensionWhiteList.Add(".pdf");
                _fileExtensionWhiteList.Add(".db");
            }
        }

        /// <summary>
        /// Start is called last, once the logger and the whitelist are both ready.
        /// </summary>
        public TransferRequestSender(EndPoint localEndPoint)
            : base(localEndPoint, new[] {new Topic<string>("TRANSFER")}, true, false)
        {
            _log = LogManager.Logger;
            InitializeFileExtensionWhiteList();

            Start();
        }

        #region ILargeDataTransfer Members

        public IAsyncOperation BeginTransfer(RequestSpecifier<TransferTopicData> specifier,
            AsyncOperationCallback callback, object state)
        {
            if (specifier == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("specifier");
            }

            // On Windows CE the whole Trex restriction is skipped and any file name goes through.
            if (Environment.OSVersion.Platform != PlatformID.WinCE &&
                IsFileDestinationTrex(specifier.TopicRequestData) && !IsFileExtensionInWhiteList(specifier.TopicRequestData))
            {
                string error = String.Format("The file {0} is not allowed to be transferred to Trex.", specifier.TopicRequestData.Data.FileName);
                _log.Error(error);
                throw new InvalidOperationException(error);
            }

            _log.Trace("Beginning a new transfer. File: {0}", specifier.TopicRequestData.Data.FileName);

            return BeginRequest(specifier, callback, state);
        }

        private bool IsFileDestinationTrex(TopicData<TransferTopicData> topicData)
        {
            // Case-insensitive prefix match on the destination platform id, so "TREX-2" and
            // "trexA" both count as Trex.
            return topicData.Data.Destination.Platform.Id.StartsWith("Trex", StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsFileExtensionInWhiteList(TopicData<TransferTopicData> topicData)
        {
            // Uses the last dot, so "a.tar.xml" yields ".xml" and "Report.PDF" yields ".pdf",
            // which passes. A name with no dot (-1) or whose only dot is at index 0, such as
            // ".xml", fails the check.
            int indexOfDot = topicData.Data.FileName.LastIndexOf('.');
            if (indexOfDot > 0)
            {
                string extension = topicData.Data.FileName.Substring(indexOfDot).ToLower();
                if (_fileExtensionWhiteList.Contains(extension))
                    return true;
            }
            return false;
        }

        public LargeDataTransferResult EndTransfer(IAsyncOperation asyncResult)
        {
            if (asyncResult == null)
            {
                _log.Error("The async result is null");
                throw new ArgumentNullException("asyncResult");
            }

            _log.Trace("Ending a transfer");

            // EndRequest gives back the whole response wrapper; only its result data is returned
            // to the caller.
            var response = EndRequest(asyncResult);

            return response.TopicResultData.Data;
        }

        /// <summary>
        /// Pause, Resume and Cancel follow one pattern: reject a null handle, log, then delegate to
        /// the matching base-class request method.
        /// </summary>
        public void Pause(IAsyncOperation asyncResult)
        {
            if (asyncResult == null)
            {
                _log.Error("The async result is null");
                throw new ArgumentNullException("asyncResult");
            }

            _log.Trace("Pausing a transfer");

            PauseRequest(asyncResult);
        }

        public void Resume(IAsyncOperation asyncResult)
        {
            if (asyncResult == null)
            {
                _log.Error("The async result is null");
                throw new ArgumentNullException("asyncResult");
            }

            _log.Trace("Resuming a transfer");

            ResumeRequest(asyncResult);
        }

        public void Cancel(IAsyncOperation asyncResult)
        {
            if (asyncResult == null)
            {
                _log.Error("The async result is null");
                throw new ArgumentNullException("asyncResult");
            }

            _log.Trace("Cancelling a transfer");

            CancelRequest(asyncResult);
        }

        #endregion
    }
}
