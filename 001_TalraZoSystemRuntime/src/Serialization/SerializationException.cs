using System;
using System.Globalization;

namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Raised when a stream or an object cannot be serialized or read back.
    /// </summary>
    [Serializable]
    public class SerializationException : SystemException
    {
        public SerializationException()
            : base(AssemblyResources.Ser_Default)
        {
        }

        public SerializationException(string message)
            : base(message)
        {
        }

        public SerializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        internal static void ThrowFormat(string format, params object[] args)
        {
            throw new SerializationException(String.Format(CultureInfo.CurrentCulture, format, args));
        }
    }
}
