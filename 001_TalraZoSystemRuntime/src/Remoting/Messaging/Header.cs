using System;

namespace TalraZo.System.Runtime.Remoting.Messaging
{
    /// <summary>
    /// A remoting call header; the field names are those of the framework's header, which the
    /// formatter redirects to this type.
    /// </summary>
    [Serializable]
    public class Header
    {
        public string HeaderNamespace;
        public bool MustUnderstand;
        public string Name;
        public object Value;

        public Header(string name, object value)
            : this(name, value, true)
        {
        }

        public Header(string name, object value, bool mustUnderstand)
        {
            Name = name;
            Value = value;
            MustUnderstand = mustUnderstand;
        }
    }
}
