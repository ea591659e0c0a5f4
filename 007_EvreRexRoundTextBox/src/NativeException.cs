/*
 * Declares an internal exception type whose three constructors just pass their arguments on to the
 * matching base Exception constructors.
 */
using System;

namespace EvreRex.RoundTextBox
{
    internal class NativeException : Exception
    {
        public NativeException()
            : base()
        {
        }

        public NativeException(string sMessage)
            : base(sMessage)
        {
        }
        /// <summary>
        /// The wrapped exception stays reachable through InnerException.
        /// </summary>
        public NativeException(string sMessage, Exception innerException)
            : base(sMessage, innerException)
        {
        }
    }
}
