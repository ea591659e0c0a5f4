using System;
using System.Collections;
using System.Data;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
    /// <summary>
    /// What the DataTable surrogate shares with data set serialization: the System.Data types it
    /// writes, and the copy of extended properties read back.
    /// </summary>
    internal static class DataSetSerializationSurrogate
    {
        private static bool initialized;

        internal static void Initialize()
        {
            if (initialized)
                return;

            FormatterServices.RegisterSerializableTypes(typeof(PropertyCollection), typeof(BitArray), typeof(ArrayList));
            initialized = true;
        }

        internal static void AssignProperties(PropertyCollection target, PropertyCollection source)
        {
            foreach (DictionaryEntry entry in source)
            {
                target[entry.Key] = entry.Value;
            }
        }
    }
}
