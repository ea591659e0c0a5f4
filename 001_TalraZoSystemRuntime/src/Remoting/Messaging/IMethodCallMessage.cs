namespace TalraZo.System.Runtime.Remoting.Messaging {
        /// <summary>
        /// GetInArg and GetInArgName index the in parameters only, so an index here can differ from
        /// the same argument's index in GetArg.
        /// </summary>
        public interface IMethodCallMessage : IMethodMessage {
                // Provides access to the method in parameters indexed by their
                //  argNum
                object GetInArg(int argNum);

                // Provides access to the method in parameter names
                string GetInArgName(int index);


                // Returns the number of in parameters
                int InArgCount {get;}

                // Returns an array containing the actual in parameters
                object[] InArgs {
                        get;
                }

        } // IMethodCallMessage
}
