namespace Velledex.PlatformComm.Interfaces.Requests
{
    /// <summary>
    /// A request sender interface. This can be used to start an
    /// asynchronous operation. 
    /// Methods that have two overloads, with and without async related
    /// parameters, follow the ADO.Net conventions.
    /// </summary>
    /// <typeparam name="TTopicData">Topic Input Data</typeparam>
    /// <typeparam name="TTopicResult">Topic Output Data</typeparam>
    public interface IRequestSender<TTopicData, TTopicResult>
    {
        /// <summary>
        /// This initiates the request sending for the specified topic
        /// </summary>
        /// <param name="specifier">The supplied message needed to complete the
        /// request</param>
        /// <param name="callback">Called when the asynchronous send
        /// completion. The callback is responsible for calling EndRequest</param>
        /// <param name="state">Sent to the callback for context sensitive info
        /// placed on the request</param>
        /// <returns>An asynchronous operation object</returns>
        IAsyncOperation BeginRequest(
            RequestSpecifier<TTopicData> specifier,
            AsyncOperationCallback callback,
            object state);

        /// <summary>
        /// This call completes the request.  It will wait for the completion
        /// of the request, if the request has already completed it will return
        /// the result
        /// </summary>
        /// <param name="result">The operation we started in BeginRequest</param>
        /// <returns>Operation result</returns>
        RequestResult<TTopicResult> EndRequest(IAsyncOperation result);

        /// <summary>
        /// Pauses processing of the specified operation
        /// </summary>
        /// <param name="result">Operation result</param>
        void PauseRequest(IAsyncOperation result);

        /// <summary>
        /// Resumes processing of the specified operation
        /// </summary>
        /// <param name="result">Operation result</param>
        void ResumeRequest(IAsyncOperation result);

        /// <summary>
        /// Cancels a currently paused or running operation
        /// </summary>
        /// <param name="result">Operation result</param>
        void CancelRequest(IAsyncOperation result);
    }
}
