using System;

namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Converts a stored value to the type that a reader asks for.
    /// </summary>
    public interface IFormatterConverter
    {
        object Convert(object value, Type type);

        object Convert(object value, TypeCode typeCode);

        bool ToBoolean(object value);

        int ToInt32(object value);

        long ToInt64(object value);

        string ToString(object value);
    }
}
