using System;

namespace TalraZo.System.Runtime.Serialization
{
    public delegate void ResolveObjectConstructionEventHandler(object sender, ResolveObjectConstructionEventArgs e);

    /// <summary>
    /// Asks the handlers for an instance of a type that has no default constructor.
    /// </summary>
    public class ResolveObjectConstructionEventArgs : EventArgs
    {
        private readonly Type type;
        private object result;

        public ResolveObjectConstructionEventArgs(Type type)
        {
            this.type = type;
        }

        public Type Type
        {
            get { return type; }
        }

        public object Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
