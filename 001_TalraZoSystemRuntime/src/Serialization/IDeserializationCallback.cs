namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Called once the whole object graph has been read.
    /// </summary>
    public interface IDeserializationCallback
    {
        void OnDeserialization(object sender);
    }
}
