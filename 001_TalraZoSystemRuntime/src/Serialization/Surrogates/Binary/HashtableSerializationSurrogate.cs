/*
 * Keys and values are copied out through CopyTo on hash.Keys and hash.Values, which list entries
 * in matching order, so keys[i] pairs with values[i]. Version is always written as 1, so the
 * comparer taken from the private _keycomparer field is restored for every table this class
 * writes. SetObjectData returns the object as is; entries go back in OnDeserialization, where Add
 * throws on a key already present.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
    /// <summary>
    /// Stores a Hashtable as parallel key and value arrays and its key comparer, and refills it in
    /// the deserialization callback.
    /// </summary>
    public class HashtableSerializationSurrogate : ISerializationSurrogate, IDeserializationCallback
    {
        #region ISerializationSurrogate Members

        void ISerializationSurrogate.GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Hashtable hash = (Hashtable)obj;
            object[] keys = new object[hash.Count];
            object[] values = new object[hash.Count];
            hash.Keys.CopyTo(keys, 0);
            hash.Values.CopyTo(values, 0);
            info.AddValue("Version", 1, typeof(int));
            info.AddValue("Keys", keys, typeof(object[]));
            info.AddValue("Values", values, typeof(object[]));
            // HashSize is the private buckets array length; OnDeserialization does not read it.
            info.AddValue("HashSize", ((Array)bucketsField.GetValue(obj)).Length);
            info.AddValue("Comparer", keycomparerField.GetValue(obj), typeof(IEqualityComparer));
        }

        object ISerializationSurrogate.SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return obj;
        }

        #endregion

        #region IDeserializationCallback Members

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            DeserializationCallbackContext dcc = (DeserializationCallbackContext)sender;
            Hashtable hash = (Hashtable)dcc.Object;

            object[] keys = (object[])dcc.SerializationInfo.GetValue("Keys", typeof(object[]));
            object[] values = (object[])dcc.SerializationInfo.GetValue("Values", typeof(object[]));
            // Version 0 tables were written without their comparer and keep the default one.
            if (dcc.SerializationInfo.GetInt32("Version") > 0)
            {
                // The comparer is set before the loop so that Add hashes and compares keys with
                // it, as the original table did.
                keycomparerField.SetValue(hash, dcc.SerializationInfo.GetValue("Comparer", typeof(IEqualityComparer)));
            }
            
            for (int i = 0; i < keys.Length; i++)
            {
                hash.Add(keys[i], values[i]);
            }
        }

        #endregion

        /// <summary>
        /// Both fields are looked up once, when the class is initialized, by their private names on
        /// Hashtable.
        /// </summary>
        private static FieldInfo bucketsField = typeof(Hashtable).GetField("buckets", BindingFlags.Instance | BindingFlags.NonPublic);
        private static FieldInfo keycomparerField = typeof(Hashtable).GetField("_keycomparer", BindingFlags.Instance | BindingFlags.NonPublic);
	}
}
