/*
 * Serializes objects with BinaryFormatter and hands the bytes to an IDataSender; it is the
 * counterpart of BinaryObjectReceiver. As in the receiver, a static constructor makes the same
 * reflective GrantAccess call once before the type is used. Send writes each instance to a new
 * memory stream and forwards the result.
 */
using System;
using System.IO;
using TalraZo.System.Runtime.Serialization.Formatters;
using TalraZo.System.Runtime.Serialization.Formatters.Binary;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    public class BinaryObjectSender : CompositeResource, IObjectSender
    {
        #region Static Members

        static BinaryObjectSender()
        {
            //
            // Small 'hack' that allows us to serialize internal classes -> it saves us lots of scrolling while doing changes in source files.
            //
            var method = typeof(BinaryFormatter).GetMethod("GrantAccess",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            method.Invoke(null, new object[] { });
        }

        #endregion

        #region Construction and Destruction

        public BinaryObjectSender(IDataSender dataSender) : 
            base(dataSender)
        {
            if (dataSender == null)
                throw new ArgumentNullException("dataSender");

            _dataSender = dataSender;
            Sync.FinishInitialization();
        }

        #endregion

        #region IObjectSender implementation


        public void Send(object instance)
        {
            // Null is rejected before any serialization is attempted.
            if (instance == null)
                throw new ArgumentNullException("instance");

            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                // Full assembly names match the receiver's setting, so the receiving side resolves
                // the same types.
                formatter.AssemblyFormat = FormatterAssemblyStyle.Full;
                formatter.Serialize(stream, instance);

                // ToArray copies only the bytes written, not the stream's spare buffer capacity.
                _dataSender.Send(stream.ToArray());
            }
        }

        #endregion

        #region Private Members

        #region Fields

        private readonly IDataSender _dataSender;
        #endregion

        #endregion
    }
}
