/*
 * Message contract that exposes its properties as a nongeneric dictionary.
 */
namespace TalraZo.System.Runtime.Remoting.Messaging {
        public interface IMessage {
                global::System.Collections.IDictionary Properties {get;}
        }
}
