using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Provides the locations of the sender and receiver of the message
    /// This class represents both the <see cref="Application"/> 
    /// and the <see cref="Server"/> to which the message is to be sent.
    /// </summary>
    [Serializable]
    public class Address : ICloneable
    {
        public String Server
        {
            get;
            set;
        }

        public String Application
        {
            get;
            set;
        }

        #region ICloneable Members

        public override string ToString()
        {
            // Unset parts print as a placeholder so a missing server or application is visible in
            // logs rather than an empty pair of quotes.
            return String.Format("ADDR: '{0}' at '{1}'", Application ?? "<NOT_SET>", Server ?? "<NOT_SET>");
        }

        /// <summary>
        /// Both fields are strings, so copying the references gives a fully independent copy.
        /// </summary>
        public object Clone()
        {
            var address = new Address();
            address.Application = Application;
            address.Server = Server;
            return address;
        }

        #endregion
    }
}
