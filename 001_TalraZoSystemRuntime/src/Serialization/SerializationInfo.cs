using System;
using System.Globalization;

namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// The named values that an object or its surrogate writes, in the order written, with the
    /// type name the stream records for the object.
    /// </summary>
    public sealed class SerializationInfo
    {
        private const int DefaultSize = 4;

        private string[] members = new string[DefaultSize];
        private object[] data = new object[DefaultSize];
        private Type[] types = new Type[DefaultSize];
        private int count;
        private readonly IFormatterConverter converter;
        private string fullTypeName;
        private string assemblyName;

        public SerializationInfo(Type type, IFormatterConverter converter)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (converter == null)
                throw new ArgumentNullException("converter");

            this.converter = converter;
            fullTypeName = type.FullName;
            assemblyName = type.Module.Assembly.FullName;
        }

        public string FullTypeName
        {
            get { return fullTypeName; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                fullTypeName = value;
            }
        }

        public string AssemblyName
        {
            get { return assemblyName; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                assemblyName = value;
            }
        }

        public int MemberCount
        {
            get { return count; }
        }

        public void AddValue(string name, object value)
        {
            AddValue(name, value, value == null ? typeof(object) : value.GetType());
        }

        public void AddValue(string name, object value, Type type)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (type == null)
                throw new ArgumentNullException("type");
            if (IndexOf(name) >= 0)
                SerializationException.ThrowFormat(AssemblyResources.Ser_SameNameTwice, name);

            if (count == members.Length)
            {
                Array.Resize(ref members, count * 2);
                Array.Resize(ref data, count * 2);
                Array.Resize(ref types, count * 2);
            }
            members[count] = name;
            data[count] = value;
            types[count] = type;
            count++;
        }

        public object GetValue(string name, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            object value = data[Find(name)];
            if (value == null || type.IsInstanceOfType(value))
                return value;
            return converter.Convert(value, type);
        }

        public bool GetBoolean(string name)
        {
            object value = data[Find(name)];
            return value is bool ? (bool)value : converter.ToBoolean(value);
        }

        public int GetInt32(string name)
        {
            object value = data[Find(name)];
            return value is int ? (int)value : converter.ToInt32(value);
        }

        public long GetInt64(string name)
        {
            object value = data[Find(name)];
            return value is long ? (long)value : converter.ToInt64(value);
        }

        public string GetString(string name)
        {
            object value = data[Find(name)];
            return value == null || value is string ? (string)value : converter.ToString(value);
        }

        public SerializationInfoEnumerator GetEnumerator()
        {
            return new SerializationInfoEnumerator(members, data, types, count);
        }

        private int IndexOf(string name)
        {
            for (int i = 0; i < count; i++)
            {
                if (members[i] == name)
                    return i;
            }
            return -1;
        }

        private int Find(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            int index = IndexOf(name);
            if (index < 0)
                SerializationException.ThrowFormat(AssemblyResources.Ser_NotFound, name);
            return index;
        }
    }
}
