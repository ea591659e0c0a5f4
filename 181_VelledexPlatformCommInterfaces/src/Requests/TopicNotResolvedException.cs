/*
 * Derives from InvalidOperationException, so handlers for that type also catch it. AsyncResult
 * logs this failure at trace level rather than as an error.
 */
using System;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    public class TopicNotResolvedException : InvalidOperationException
    {
        #region Constructors

        public TopicNotResolvedException()
            : base()
        { }

        public TopicNotResolvedException(string message)
            : base(message)
        { }

        public TopicNotResolvedException(string message, Exception inner)
            : base(message, inner)
        { }

        #endregion
    }
}
