/*
 * Turns raw byte arrays from an IDataReceiver back into objects and passes each one to a single
 * callback. The static constructor runs once per type, before first use, and calls
 * BinaryFormatter's non-public static GrantAccess method through reflection. A caller constructs
 * the receiver with a data receiver and then calls SubscribeForDataReceiving. Each incoming buffer
 * is deserialized with full assembly names, matching what BinaryObjectSender writes.
 */
using System;
using System.IO;
using TalraZo.System.Runtime.Serialization.Formatters;
using TalraZo.System.Runtime.Serialization.Formatters.Binary;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    public class BinaryObjectReceiver : CompositeResource, IObjectReceiver
    {
        #region Static Members

        static BinaryObjectReceiver()
        {
            //
            // Small 'hack' that allows us to serialize internal classes -> it saves us lots of scrolling while doing changes in source files.
            //
            var method = typeof (BinaryFormatter).GetMethod("GrantAccess",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            // A null target is passed because the method is static; if GetMethod finds nothing,
            // this line throws and the type cannot be initialized.
            method.Invoke(null, new object[] { });
        }

        #endregion

        #region Construction and Destruction

        public BinaryObjectReceiver(IDataReceiver dataReceiver) :
            base(dataReceiver)
        {
            if (dataReceiver == null)
                throw new ArgumentNullException("dataReceiver");

            _dataReceiver = dataReceiver;

            Sync.FinishInitialization();
        }

        #endregion

        #region IObjectReceiver implementation

        public void SubscribeForDataReceiving(Action<object> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            // Stored before subscribing so the handler never runs with a null callback; calling
            // again replaces it and subscribes the handler to the data receiver again.
            _callback = callback;

            _dataReceiver.SubscribeForDataReceiving(DataReceiverOnDataReceived);
        }

        private void DataReceiverOnDataReceived(byte[] data)
        {
            object receivedObject;
            using (var memoryStream = new MemoryStream(data))
            {
                var binaryFormatter = new BinaryFormatter();
                binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Full;
                // A buffer that fails to deserialize throws here, so the callback is not reached
                // for that buffer.
                receivedObject = binaryFormatter.Deserialize(memoryStream);
            }

            _callback(receivedObject);
        }

        #endregion

        #region Private Members

        #region Fields

        private readonly IDataReceiver _dataReceiver;

        private Action<object> _callback;
        #endregion

        #endregion
    }
}
