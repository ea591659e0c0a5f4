/*
 * Implements the message window interface with no runtime process behind it. The constructors
 * check their arguments the way RuntimeMessageWindow does, every PostMessage overload drops its
 * message, and ReceiveMessage answers at once.
 */
using System;

namespace Velledex.Dragon.Utility
{
    public class RuntimeMessageWindowNoRuntimme :  IRuntimeMessageWindow
    {
        private const int InfinitytReceivedTimeout = -1;

        public RuntimeMessageWindowNoRuntimme(string guid) : this(guid,InfinitytReceivedTimeout)
        {
        }

        public RuntimeMessageWindowNoRuntimme(string guid, int receiveTimeout)
        {
            if (string.IsNullOrEmpty(guid))
            {
                throw new ArgumentNullException("guid");
            }

            // -1 is the lowest accepted timeout, so -2 or anything lower throws.
            if (receiveTimeout < InfinitytReceivedTimeout)
            {
                throw new ArgumentOutOfRangeException("receiveTimeout", "receiveTimeout is less than zero");
            }
        }

        public void PostMessage(RuntimeMessage message)
        {
        }

        public void PostMessage(RuntimeMessage message, string text)
        {
        }

        public void PostMessage(RuntimeMessage message, int parameter)
        {
        }

        public void PostMessage(RuntimeMessage message, int parameter, string text)
        {
        }

        public RuntimeMessage ReceiveMessage()
        {
            // Returns at once with no wait, so UserInteraction.ShowMessage maps every prompt to
            // Yes for a YesNo box and to OK otherwise.
            return RuntimeMessage.UmRuntimeFileUpdateAccepted;
        }

        public void Dispose()
        {
        }
    }
}
