/*
 * Bundles a deserialized object with its SerializationInfo, StreamingContext and a target
 * callback, so that a deserialization callback can be chained. When OnDeserialization runs, it
 * forwards the call to the stored callback and passes this wrapper as the sender. That lets the
 * callback read back the object and its saved data. The surrogates in this namespace cast the
 * sender to this type.
 */
using System;

namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Used in Deserialization surrogate chaining to call on next IDeserializationSurrogate.
    /// </summary>
    public sealed class DeserializationCallbackContext : IDeserializationCallback {
        private object obj;
        private IDeserializationCallback callback;
        private StreamingContext context;
        private SerializationInfo serializationInfo;

        public DeserializationCallbackContext(
          object obj,
          SerializationInfo serializationInfo,
          StreamingContext context,
          IDeserializationCallback callback) {

            this.obj = obj;
            this.serializationInfo = serializationInfo;
            this.context = context;
            this.callback = callback;
        }

        void IDeserializationCallback.OnDeserialization(object sender) {
            // The incoming sender is dropped. Passing this wrapper instead gives the callback
            // access to Object and SerializationInfo. A null callback throws here.
            callback.OnDeserialization(this);
        }

        public object Object {
            get {
                return obj;
            }
        }

        public SerializationInfo SerializationInfo {
            get {
                return serializationInfo;
            }
        }

        public StreamingContext StreamingContext {
            get {
                return context;
            }
        }
    }

}
