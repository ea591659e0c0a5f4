namespace TalraZo.System.Runtime.Serialization.Formatters
{
    public enum TypeFilterLevel
    {
        Low = 2,
        Full = 3
    }
}
