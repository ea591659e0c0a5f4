namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Finds the surrogate for a type; selector receives the selector that holds it.
    /// </summary>
    public interface ISurrogateSelector
    {
        ISerializationSurrogate GetSurrogate(global::System.Type type, StreamingContext context, out ISurrogateSelector selector);
    }
}
