namespace TalraZo.System.Runtime.Serialization.Formatters
{
    /// <summary>
    /// How assembly names are written: name only, or with version, culture and key.
    /// </summary>
    public enum FormatterAssemblyStyle
    {
        Simple = 0,
        Full = 1
    }
}
