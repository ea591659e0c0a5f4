namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Framework version whose assembly names are written for framework types.
    /// </summary>
    public enum TargetFramework
    {
        Net2x,
        Net4x
    }
}
