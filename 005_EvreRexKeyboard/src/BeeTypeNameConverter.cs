using System;
using EvreRex.Keyboard.Advanced.Serializing;

namespace EvreRex.Keyboard
{
    /// <summary>
    /// Maps the keyboard types to fixed names when saving and back when loading. Saved layouts then
    /// do not depend on the full runtime type name of these two classes.
    /// </summary>
    class BeeTypeNameConverter : ITypeNameConverter
    {
        #region ITypeNameConverter Members
        public string ConvertToTypeName(System.Type type)
        {
            if (type == typeof(Keyboard))
            {
                return "EvreRex.Keyboard.Keyboard";
            }
            else if (type == typeof(Key))
            {
                return "EvreRex.Keyboard.Key";
            }
            return type.ToString();
        }

        public System.Type ConvertToType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            // Only the fixed names, with or without an assembly part, map to these two classes,
            // so the order of the checks does not matter. Any other name is resolved as a runtime
            // type name.
            string fullName = typeName.Split(',')[0].Trim();
            if (string.Equals(fullName, "EvreRex.Keyboard.Keyboard", StringComparison.Ordinal))
            {
                return typeof(Keyboard);
            }
            else if (string.Equals(fullName, "EvreRex.Keyboard.Key", StringComparison.Ordinal))
            {
                return typeof(Key);
            }
            // Passing true makes an unknown type name throw instead of returning null.
            return System.Type.GetType(typeName, true);
        }

        #endregion
    }
}
