/*
 * Saves a LinkedList<T> as its private version counter, its element count and, if it is not empty,
 * an array of its elements in list order. SetObjectData returns the object unchanged. The list is
 * refilled later in OnDeserialization, which expects a DeserializationCallbackContext as the
 * sender. It appends each saved element with AddLast and then writes the saved version back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
public class LinkedListSerializationSurrogate<T> : ISerializationSurrogate, IDeserializationCallback
{
  public LinkedListSerializationSurrogate() {
  }

    void ISerializationSurrogate.GetObjectData(
      object obj,
      SerializationInfo info,
      StreamingContext context
      ) {

      LinkedList<T> linkedList = (LinkedList<T>)obj;
      Type type = typeof(LinkedList<>).MakeGenericType(typeof(T));
      // Reads the list's non-public version field by reflection. If the runtime's LinkedList has
      // no field with that name, GetField returns null and the next line throws.
      FieldInfo fieldInfo = type.GetField("version", BindingFlags.Instance | BindingFlags.NonPublic);

      info.AddValue("Version", (int)fieldInfo.GetValue(obj));
      info.AddValue("Count", linkedList.Count);
      // An empty list stores no Data entry. That is why OnDeserialization checks Count before
      // asking for Data, since reading a missing entry would throw.
      if (linkedList.Count != 0) {
          T[] array = new T[linkedList.Count];
          linkedList.CopyTo(array, 0);
          info.AddValue("Data", array, typeof(T[]));
      }
    }

    object ISerializationSurrogate.SetObjectData(
      object obj,
      SerializationInfo info,
      StreamingContext context,
      ISurrogateSelector selector
      ) {
      return obj;
    }

    void IDeserializationCallback.OnDeserialization(
      object sender) {

      DeserializationCallbackContext serializationContext = (DeserializationCallbackContext)sender;
      LinkedList<T> linkedList = (LinkedList<T>)serializationContext.Object;
      int version = serializationContext.SerializationInfo.GetInt32("Version");
      if (serializationContext.SerializationInfo.GetInt32("Count") != 0) {
          T[] array = (T[])serializationContext.SerializationInfo.GetValue(
              "Data", typeof(T[]));
          for (int i = 0; i < array.Length; i++) {
            linkedList.AddLast(array[i]);
          }
      }

      // The version is restored only after the AddLast calls, because each call changes it.
      // Setting it earlier would leave a different value than the one saved.
      Type type = typeof(LinkedList<>).MakeGenericType(typeof(T));
      FieldInfo fieldInfo = type.GetField("version", BindingFlags.Instance | BindingFlags.NonPublic);
      fieldInfo.SetValue(linkedList, version);
    }
}
}
