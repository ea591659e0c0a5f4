namespace UpgradeStudio.Model
{
    /// <summary>
    /// The protocols the DD import offers, as shown.
    /// </summary>
    public static class DisplayProtocol
    {
        public const string HART = "HART";
        public const string FF = "FOUNDATION Fieldbus";
    }

    /// <summary>
    /// How the device identifiers of a DD import are written.
    /// </summary>
    public static class NumberFormat
    {
        public const string Hexadecimal = "Hexadecimal";
        public const string Decimal = "Decimal";
    }

    /// <summary>
    /// Whether a DD import's dictionary is the manufacturer's or the standard one.
    /// </summary>
    public static class DictionaryType
    {
        public const string Manufacturer = "Manufacturer";
        public const string Standard = "Standard";
    }
}
