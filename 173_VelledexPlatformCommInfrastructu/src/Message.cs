/*
 * Implements a header-plus-body message that keeps a process-wide running estimate of the bytes
 * held by all live message bodies. Every body assignment goes through SetBody, which subtracts the
 * size recorded in the header, adds the new body's size and stores it back in the header. The
 * finalizer clears the body to remove its share, and deserialization adds the restored header's
 * size back. Clone copies the header and, when possible, the body, then lets SetBody count the
 * copy.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Represents message that can be sent for a delivery.
    /// The structure of the message is like msmq message structure:
    /// header + body
    /// </summary>
    [Serializable]
    public class Message : IMessage
    {
        /// <summary>
        /// This is the sum of body sizes across messages. It is changed only through Interlocked,
        /// so concurrent messages can update it without sharing a lock.
        /// </summary>
        private static int _totalMessagesSize;

        public static int TotalMessagesSize
        {
            get { return _totalMessagesSize; }
        }

        private object _body;

        private static void IncrementTotalSize(int value)
        {
            Interlocked.Add(ref _totalMessagesSize, value);
        }

        private static void DecrementTotalSize(int value)
        {
            Interlocked.Add(ref _totalMessagesSize, -value);
        }

        public Message()
        {
            Header = new MessageHeader();
        }

        /// <summary>
        /// Clearing the body here subtracts this message's recorded size, so collected messages
        /// stop counting toward the total.
        /// </summary>
        ~Message()
        {
            SetBody(null);
        }

        /// <summary>
        /// A deserialized message never ran SetBody in this process, but its finalizer will
        /// subtract Header.Size, so that size is added back here to keep the total balanced.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Header != null)
            {
                IncrementTotalSize(Header.Size);
            }
        }

        #region IMessage Members

        public MessageHeader Header
        {
            get;
            set;
        }

        public Object Body
        {
            get
            {
                lock(SyncRoot)
                {
                    return _body;
                }
            }

            set
            {
                SetBody(value);
            }
        }

        public bool HasException
        {
            get;
            set;
        }

        public String ExceptionTypeName
        {
            get;
            set;
        }

        #endregion

        #region IFormattable Members

        public override String ToString()
        {
            return String.Format("MSG{0}: {{{1}}}", HasException ? " with EXCEPTION" : string.Empty, Header != null ? Header.ToString() : "<NO_HEADER>");
        }

        public string ToString(String format, IFormatProvider formatProvider)
        {
            if (formatProvider != null)
            {
                // A custom formatter supplied for this type takes over the whole output.
                var formatter = formatProvider.GetFormat(GetType()) as ICustomFormatter;
                if (formatter != null)
                {
                    return formatter.Format(format, this, formatProvider);
                }
            }

            // Only "s", in either case, selects the short header form; null or any other format
            // gives the full ToString.
            if (String.Compare(format, "s", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return ToString();
            }

            return String.Format("MSG{0}: {{{1}}}", HasException ? " with EXCEPTION" : string.Empty, Header != null ? Header.ToString("s", formatProvider) : "<NO_HEADER>");
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // A cloneable body is copied; any other body is shared by reference between the
            // original and the clone.
            var body = Body;

            var cloneableBody = body as ICloneable;
            if (cloneableBody != null)
            {
                body = cloneableBody.Clone();
            }

            var message = new Message();
            // The cloned header copies no Size, so it is assigned before the body.
            message.Header = Header != null ? (MessageHeader)Header.Clone() : null;    
            // Setting the body after the header counts the clone's size in the total and records
            // it in the cloned header.
            message.Body = body;
            message.ExceptionTypeName = ExceptionTypeName;
            message.HasException = HasException;

            return message;
        }

        #endregion

        #region Additional details

        public object SyncRoot
        {
            get
            {
                return _syncRoot;
            }
        }

        private readonly object _syncRoot = new object();

        private void SetBody(Object body)
        {
            lock (SyncRoot)
            {
                // The size recorded in the header is what this message currently adds to the
                // total. Assigning a new Header directly does not change the total; only SetBody,
                // deserialization and finalization do.
                var originalSize = Header != null ? Header.Size : 0;
                var bodySize = 0;
                if (body != null)
                {
                    var stringBody = body as String;
                    if (stringBody != null)
                    {
                        // A string counts two bytes per UTF-16 char, so "abc" gives 6. A byte
                        // array counts its length, and any other object counts one reference, 4 or
                        // 8 bytes depending on process bitness.
                        bodySize = stringBody.Length*2;
                    }
                    else
                    {
                        var bytesBody = body as byte[];
                        if (bytesBody != null)
                        {
                            bodySize = bytesBody.Length;
                        }
                        else
                        {
                            bodySize = IntPtr.Size;
                        }
                    }
                }
                
                // Example: replacing a 6-byte string body with a 10-byte array subtracts 6 and
                // adds 10, a net change of +4.
                DecrementTotalSize(originalSize);
                IncrementTotalSize(bodySize);
                _body = body;
                if (Header != null)
                {
                    Header.Size = bodySize;
                }
            }
        }

        #endregion
    }
}
