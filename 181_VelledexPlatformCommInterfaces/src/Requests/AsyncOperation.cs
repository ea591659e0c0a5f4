namespace Velledex.PlatformComm.Interfaces.Requests
{
    using System;

    /// <summary>
    /// Async Operation Interface
    /// </summary>
    public interface IAsyncOperation : IAsyncResult
    {
        /// <summary>
        /// State change event handler
        /// </summary>
        event EventHandler<AsyncOperationStateChangedEventArgs> StateChanged;
    }

    /// <summary>
    /// A delegate function for Async operations callback
    /// </summary>
    public delegate void AsyncOperationCallback(IAsyncOperation ar);
}
