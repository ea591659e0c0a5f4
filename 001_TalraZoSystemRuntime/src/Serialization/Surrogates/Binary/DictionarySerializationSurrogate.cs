/*
 * Serializes a Dictionary<TKey,TValue> as its comparer and an array of its key/value pairs, and
 * refills it in OnDeserialization, while SetObjectData hands the object back untouched. The static
 * constructor, run once per closed TKey/TValue pair, registers EqualityComparer<> and
 * KeyValuePair<,> with FormatterServices and subscribes a resolver that accepts generic types
 * derived from EqualityComparer<>, so the comparer can be written. On write the private version
 * and buckets fields are read by reflection; on read only the private comparer field is set before
 * the pairs are added back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
    public class DictionarySerializationSurrogate<TKey, TValue> : ISerializationSurrogate, IDeserializationCallback
    {
        static DictionarySerializationSurrogate()
        {
            FormatterServices.RegisterSerializableTypes(typeof(EqualityComparer<>), typeof(KeyValuePair<,>));
            FormatterServices.ResolveTypeIsSerializable += new ResolveTypeIsSerializableEventHandler(
                DictionarySerializationSurrogate<TKey,TValue>.SerializationResolver_ResolveTypeIsSerializable);
        }

        /// <summary>
        /// Sets Result to true when a generic type has a constructed EqualityComparer&lt;&gt;
        /// anywhere in its base chain; it only ever sets true.
        /// </summary>
        private static void SerializationResolver_ResolveTypeIsSerializable(object sender, ResolveTypeIsSerializableEventArgs e)
        {
            if (e.Type.IsGenericType)
            {
                for (Type baseType = e.Type.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>))
                    {
                        e.Result = true;
                    }
                }
            }
        }

        #region ISerializationSurrogate Members

        void ISerializationSurrogate.GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Dictionary<TKey, TValue> dictionary = (Dictionary<TKey, TValue>)obj;

            Type dictionaryType = typeof(Dictionary<,>).MakeGenericType(new Type[] { typeof(TKey), typeof(TValue) });

            FieldInfo versionField = dictionaryType.GetField("version", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo bucketsField = dictionaryType.GetField("buckets", BindingFlags.Instance | BindingFlags.NonPublic);

            info.AddValue("Version", (int)versionField.GetValue(obj));
            // HashSize is the length of the private buckets array, or 0 when that array is null,
            // as for a dictionary never added to; OnDeserialization reads neither this nor
            // Version.
            info.AddValue("HashSize", (bucketsField.GetValue(obj) as Array) == null ? 0 : ((Array)bucketsField.GetValue(obj)).Length);
            info.AddValue("Comparer", dictionary.Comparer);
            KeyValuePair<TKey,TValue>[] items = new KeyValuePair<TKey, TValue>[dictionary.Count];
            int itemsIdx = 0;
            foreach (KeyValuePair<TKey,TValue> keyValue in dictionary)
            {
                items[itemsIdx++] = keyValue; 
            }
            info.AddValue("KeyValuePairs", items);
        }

        object ISerializationSurrogate.SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return obj;
        }

        #endregion

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            DeserializationCallbackContext dcc = (DeserializationCallbackContext)sender;
            Dictionary<TKey, TValue> dictionary = (Dictionary<TKey, TValue>)dcc.Object;

            Type dictionaryType = typeof(Dictionary<,>).MakeGenericType(new Type[] { typeof(TKey), typeof(TValue) });

            // Fields must be read in the same order than when they were written
            FieldInfo comparerField = dictionaryType.GetField("comparer", BindingFlags.Instance | BindingFlags.NonPublic);
            // The comparer is set before any Add because Add places and matches keys by that
            // comparer, so pairs added under the default one would not be found by, for example, a
            // case-insensitive comparer.
            comparerField.SetValue(dcc.Object, dcc.SerializationInfo.GetValue("Comparer", typeof(IEqualityComparer<TKey>)));

            // These fields are not mutable, as they are restored when the items are added
            // Add all serialized KeyValues pairs again
            KeyValuePair<TKey,TValue>[] item = (KeyValuePair<TKey,TValue>[])dcc.SerializationInfo.GetValue("KeyValuePairs", typeof(KeyValuePair<TKey,TValue>[]));
            for (int i = 0; i < item.Length; i++)
            {
                dictionary.Add(item[i].Key, item[i].Value);
            }
        }
    }
}
