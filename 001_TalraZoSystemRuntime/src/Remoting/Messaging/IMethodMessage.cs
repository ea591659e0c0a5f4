using System;
using System.Reflection;

namespace TalraZo.System.Runtime.Remoting.Messaging {
        /// <summary>
        /// Describes one method invocation. GetArg and GetArgName index every parameter, in and out
        /// alike, while IMethodCallMessage narrows this to in parameters.
        /// </summary>
        public interface IMethodMessage : IMessage {
                // Provides access to the method parameter indexed by its
                //  argNum
                object GetArg(int argNum);

                // Provides access to the method parameter names
                string GetArgName(int index);

                // Returns the number of parameters
                // the method is being called with
                int ArgCount {get;}

                // An array containing the actual method arguments
                object[] Args {
                        get;
                }

                // Is there an argument with a variable number of arguments
                bool HasVarArgs {get;}

                // Provides access to the <logicalCallContext>
                LogicalCallContext LogicalCallContext {
                        get;
                }

                // Returns a methodBase representing the called method
                MethodBase MethodBase {
                        get;
                }

                // Returns the name of the Method being called
                string MethodName {get;}

                // Returns the method signature
                object MethodSignature {
                        // Typed as object, so callers must cast to whatever signature form the
                        // implementer supplies.
                        get;
                }

                // Returns the name of the Type of Object being invoked
                string TypeName {get;}

                // Returns the Uri with which this message is associated
                string Uri {get;}

        } // IMethodMessage
}
