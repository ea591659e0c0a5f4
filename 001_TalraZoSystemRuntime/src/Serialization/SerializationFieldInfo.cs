using System;
using System.Globalization;
using System.Reflection;

namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// A field of a base class as the serializable members list it: named with the declaring
    /// type's name in front, so that equal field names of base and derived classes stay apart.
    /// </summary>
    internal sealed class SerializationFieldInfo : FieldInfo
    {
        private readonly FieldInfo fieldInfo;
        private readonly string name;

        internal SerializationFieldInfo(FieldInfo fieldInfo, string typeName)
        {
            this.fieldInfo = fieldInfo;
            name = typeName + "+" + fieldInfo.Name;
        }

        public override string Name
        {
            get { return name; }
        }

        public override Type DeclaringType
        {
            get { return fieldInfo.DeclaringType; }
        }

        public override Type ReflectedType
        {
            get { return fieldInfo.ReflectedType; }
        }

        public override Type FieldType
        {
            get { return fieldInfo.FieldType; }
        }

        public override FieldAttributes Attributes
        {
            get { return fieldInfo.Attributes; }
        }

        public override RuntimeFieldHandle FieldHandle
        {
            get { return fieldInfo.FieldHandle; }
        }

        public override object GetValue(object obj)
        {
            return fieldInfo.GetValue(obj);
        }

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture)
        {
            fieldInfo.SetValue(obj, value, invokeAttr, binder, culture);
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            return fieldInfo.GetCustomAttributes(inherit);
        }

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            return fieldInfo.GetCustomAttributes(attributeType, inherit);
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            return fieldInfo.IsDefined(attributeType, inherit);
        }
    }
}
