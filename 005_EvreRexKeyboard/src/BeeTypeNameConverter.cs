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
            // This check must stay before the Key check, because "EvreRex.Keyboard.Key" is a
            // prefix of "EvreRex.Keyboard.Keyboard". Swapping the order would load every keyboard
            // as a key.
            if (typeName.IndexOf("EvreRex.Keyboard.Keyboard") > -1)
            {
                return typeof(Keyboard);
            }
            else if (typeName.IndexOf("EvreRex.Keyboard.Key") > -1)
            {
                return typeof(Key);
            }
            // Passing true makes an unknown type name throw instead of returning null.
            return System.Type.GetType(typeName, true);
        }

        #endregion
    }
}
