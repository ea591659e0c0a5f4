namespace Velledex.Dragon.Utility.Settings
{
    /// <summary>
    /// Defines the setting value type.
    /// </summary>
    public enum SettingsValueKind
    {
        /// <summary>
        /// Boolean value.
        /// </summary>
        Boolean = 0,

        /// <summary>
        /// Decimal value.
        /// </summary>
        Double = 1,

        /// <summary>
        /// Integer value.
        /// </summary>
        Integer = 2,

        /// <summary>
        /// Buch of chars.
        /// </summary>
        String = 3,
    }
}
