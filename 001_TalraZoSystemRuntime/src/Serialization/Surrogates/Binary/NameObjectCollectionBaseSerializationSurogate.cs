/*
 * Serializes a NameObjectCollectionBase by reading its private state through reflection: the key
 * comparer, the entries as parallel key and value arrays, the version and the read-only flag. The
 * static constructor resolves all the reflection handles once and subscribes to
 * FormatterServices.ResolveObjectConstruction. Deserialization happens in two steps. SetObjectData
 * returns the object unchanged. OnDeserialization, called with a DeserializationCallbackContext as
 * the sender, then validates the saved data, re-adds the entries through BaseAdd, and only
 * afterwards restores the read-only flag and the version.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
public class NameObjectCollectionBaseSerializationSurogate : ISerializationSurrogate, IDeserializationCallback
{
  /// <summary>
  /// Every private member lookup uses these flags. A name that does not match leaves its handle
  /// null, and any later use of that handle throws.
  /// </summary>
  const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;
  static MethodInfo methodInfoBaseAdd;
  static FieldInfo fieldInfoEntriesArray;
  static FieldInfo fieldInfoKey;
  static FieldInfo fieldInfoValue;
  static FieldInfo fieldInfoVersion;
  static FieldInfo fieldInfoReadOnly;
  static FieldInfo fieldInfoKeyComparer;
  static FieldInfo fieldInfoDefaultComparer;

  public NameObjectCollectionBaseSerializationSurogate() {
  }

  /// <summary>
  /// A real collection with one entry is built because the entry type is private. It can only be
  /// reached through an element of the entries list.
  /// </summary>
  static NameObjectCollectionBaseSerializationSurogate() {
    // Sample object for getting the collection's entry type
    NameValueCollection sampleCollection = new NameValueCollection();
    sampleCollection.Add("K1", "V1");

    // NameObjectCollectionBase
    Type t = typeof(NameObjectCollectionBase);
    methodInfoBaseAdd = t.GetMethod("BaseAdd", Flags);
    fieldInfoEntriesArray = t.GetField("_entriesArray", Flags);
    fieldInfoVersion = t.GetField("_version", Flags);
    fieldInfoReadOnly = t.GetField("_readOnly", Flags);
    fieldInfoKeyComparer = t.GetField("_keyComparer", Flags);
    // defaultComparer is searched among static as well as instance fields. Passing the collection
    // instance to GetValue works for either kind.
    fieldInfoDefaultComparer = t.GetField(
        "defaultComparer",
        BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
    
    ArrayList entries = (ArrayList)fieldInfoEntriesArray.GetValue(sampleCollection);
    if (entries.Count > 0) {
        Type tableEntry = entries[0].GetType();
        fieldInfoKey = tableEntry.GetField("Key", Flags);
        fieldInfoValue = tableEntry.GetField("Value", Flags);
    }

    FormatterServices.ResolveObjectConstruction += new ResolveObjectConstructionEventHandler(
        FormatterServices_ResolveObjectConstruction);
  }

  private static void FormatterServices_ResolveObjectConstruction(
      object sender,
      ResolveObjectConstructionEventArgs e) {

    // Answers construction requests only for TextInfo and CompareInfo, supplying current-culture
    // and invariant-culture instances respectively. Requests for any other type are left
    // untouched.
    if (e.Type == typeof(TextInfo)) {
        e.Result = CultureInfo.CurrentCulture.TextInfo;
    }
    else if (e.Type == typeof(CompareInfo)) {
        e.Result = CultureInfo.InvariantCulture.CompareInfo;
    }
  }

    void ISerializationSurrogate.GetObjectData(
      object obj,
      SerializationInfo info, 
      StreamingContext context
      ) {

      NameObjectCollectionBase nameObjectCollectionBase = (NameObjectCollectionBase)obj;

      // Comparer
      object keyComparer = fieldInfoKeyComparer.GetValue(nameObjectCollectionBase);
      // When the key comparer is the very same object as the default comparer, a case-insensitive
      // invariant hash provider and comparer pair is written instead of the comparer itself.
      if (keyComparer == fieldInfoDefaultComparer.GetValue(nameObjectCollectionBase)) {
          info.AddValue(
              "HashProvider",
              new CaseInsensitiveHashCodeProvider(CultureInfo.InvariantCulture),
              typeof(IHashCodeProvider));
          info.AddValue(
              "Comparer",
              new CaseInsensitiveComparer(CultureInfo.InvariantCulture),
              typeof(IComparer));
      }
      else if (keyComparer == null) {
          // A null comparer is written as null HashProvider and Comparer entries. Any other
          // comparer is saved as a single KeyComparer entry.
          info.AddValue("HashProvider", null, typeof(IHashCodeProvider));
          info.AddValue(
              "Comparer",
              null,
              typeof(IComparer));
      }
      else {
          info.AddValue("KeyComparer", keyComparer, typeof(IEqualityComparer));
      }

      // NameObjectCollectionBase
      ArrayList entriesArray = (ArrayList)fieldInfoEntriesArray.GetValue(nameObjectCollectionBase);
      // Keys and values go into two arrays at matching indexes. For entries ("a", 1) and ("b", 2),
      // Keys holds ["a", "b"] and Values holds [1, 2].
      string[] keys = new string[nameObjectCollectionBase.Count];
      object[] values = new object[nameObjectCollectionBase.Count];
      for (int i = 0; i < nameObjectCollectionBase.Count; i++) {
          keys[i] = (string)fieldInfoKey.GetValue(entriesArray[i]);
          values[i] = fieldInfoValue.GetValue(entriesArray[i]);
      }

      // Serilize entries
      info.AddValue("Count", nameObjectCollectionBase.Count);
      info.AddValue("Keys", keys);
      info.AddValue("Values", values);
      
      // Serlialize flags/member fields
      info.AddValue("Version", fieldInfoVersion.GetValue(
            nameObjectCollectionBase), typeof(int));
      // Version and ReadOnly are written with explicit types because the reflected values arrive
      // boxed as object.
      info.AddValue("ReadOnly", fieldInfoReadOnly.GetValue(
            nameObjectCollectionBase), typeof(bool));
    }

    object ISerializationSurrogate.SetObjectData(
      object obj,
      SerializationInfo info,
      StreamingContext context,
      ISurrogateSelector selector) {

        return obj;
    }

    void IDeserializationCallback.OnDeserialization(
      object sender
    ) {
      DeserializationCallbackContext serializationContext = (DeserializationCallbackContext)sender;
      NameObjectCollectionBase nameObjectCollectionBase = (NameObjectCollectionBase)serializationContext.Object;
      SerializationInfo info = serializationContext.SerializationInfo;

      // Key var declarations
      int count = 0;
      bool readOnly = false;
      bool hasVersion = false;
      int version = 0;
      IHashCodeProvider hashProvider = null;
      IComparer comparer = null;
      IEqualityComparer keyComparer = null;
      string[] keys = null;
      object[] values = null;

      // Read info in a one serialize/deserialize pass
      SerializationInfoEnumerator e = info.GetEnumerator();
      // Entries are matched by name in whatever order they were stored, and unknown names are
      // ignored. hasVersion records whether a Version entry existed at all.
      while (e.MoveNext()) {
          switch (e.Name) {
              case "Count":
                  count = info.GetInt32("Count");
                  break;
              case "Keys":
                  keys = (string[])info.GetValue("Keys", typeof(string[]));
                  break;
              case "Values":
                  values = (object[])info.GetValue("Values", typeof(object[]));
                  break;
              case "ReadOnly":
                  readOnly = info.GetBoolean("ReadOnly");
                  break;
              case "HashProvider":
                  hashProvider = (IHashCodeProvider)info.GetValue("HashProvider",
                        typeof(IHashCodeProvider));
                  break;
              case "Comparer":
                  comparer = (IComparer)info.GetValue("Comparer", typeof(IComparer));
                  break;
              case "KeyComparer":
                  keyComparer = (IEqualityComparer)info.GetValue("KeyComparer",
                        typeof(IEqualityComparer));
                  break;
              case "Version":
                  hasVersion = true;
                  version = info.GetInt32("Version");
                  break;
          }
      }

      // Check comparer arg 
      if (keyComparer == null) {
          // Without a KeyComparer, both Comparer and HashProvider must have been saved; otherwise
          // the data is rejected.
          if (comparer == null || hashProvider == null) {
              throw new SerializationException();
          }
      }

      // Check Arg
      if ((keys == null) || (values == null)) {
          throw new SerializationException();
      }

      // Populate NameObjectCollectionBase
      for (int i = 0; i < count; i++) {
          // BaseAdd is protected, so it is invoked by reflection. The entries are added before the
          // read-only flag is restored because BaseAdd refuses to add to a read-only collection.
          methodInfoBaseAdd.Invoke(nameObjectCollectionBase, new object[] { keys[i], values[i] });
      }

      // Set read-only
      fieldInfoReadOnly.SetValue(nameObjectCollectionBase, readOnly);

      // Set version if it were serialized
      if (hasVersion) {
          // The version is written last because each BaseAdd call changed it. If no Version was
          // saved, the value produced by the adds remains.
          fieldInfoVersion.SetValue(nameObjectCollectionBase, version);
      }
    }
}
}
