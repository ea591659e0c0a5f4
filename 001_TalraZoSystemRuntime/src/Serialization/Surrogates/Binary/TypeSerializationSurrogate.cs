/*
 * Serializes a Type by rejecting a null info and then passing the type and info to
 * UnitySerializationHolder.GetTypeData. Deserializing through this surrogate is not supported and
 * always throws NotSupportedException.
 */
using System;
namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
public class TypeSerializationSurrogate : ISerializationSurrogate
{
  public TypeSerializationSurrogate() {
  }

    void ISerializationSurrogate.GetObjectData(
        object obj,
        SerializationInfo info,
        StreamingContext context) {

      if (info == null) {
        throw new ArgumentNullException("info");
      }

      UnitySerializationHolder.GetTypeData((Type)obj, info);
    }

    object ISerializationSurrogate.SetObjectData(
        object obj,
        SerializationInfo info,
        StreamingContext context,
        ISurrogateSelector selector) {

        throw new NotSupportedException();
    }
}
}
