namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Writes an object of a type that cannot serialize itself into a SerializationInfo and fills
    /// an object back from one.
    /// </summary>
    public interface ISerializationSurrogate
    {
        void GetObjectData(object obj, SerializationInfo info, StreamingContext context);

        object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector);
    }
}
