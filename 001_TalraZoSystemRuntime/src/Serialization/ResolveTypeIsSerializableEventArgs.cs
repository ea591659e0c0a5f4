using System;

namespace TalraZo.System.Runtime.Serialization
{
    public delegate void ResolveTypeIsSerializableEventHandler(object sender, ResolveTypeIsSerializableEventArgs e);

    /// <summary>
    /// Asks the handlers whether a type that is neither marked nor registered may be serialized.
    /// </summary>
    public class ResolveTypeIsSerializableEventArgs : EventArgs
    {
        private readonly Type type;
        private bool result;

        public ResolveTypeIsSerializableEventArgs(Type type, bool result)
        {
            this.type = type;
            this.result = result;
        }

        public Type Type
        {
            get { return type; }
        }

        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
