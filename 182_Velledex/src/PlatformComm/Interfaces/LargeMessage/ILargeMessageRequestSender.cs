/*
 * Sends large-message requests using the Begin/End asynchronous pattern, and is disposable.
 */
using System;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.LargeMessage
{
    public interface ILargeMessageRequestSender<TTopicData, TTopicResult> : IDisposable
    {
        IAsyncOperation BeginLargeMessageRequest(RequestSpecifier<TTopicData> specifier, AsyncOperationCallback callback, object state);

        /// <summary>
        /// Takes the handle returned by BeginLargeMessageRequest and yields the typed result;
        /// Pause, Resume and Cancel take that same handle.
        /// </summary>
        RequestResult<TTopicResult> EndLargeMessageRequest(IAsyncOperation result);

        void PauseLargeMessageRequest(IAsyncOperation result);

        void ResumeLargeMessageRequest(IAsyncOperation result);

        void CancelLargeMessageRequest(IAsyncOperation result);
    }
}
