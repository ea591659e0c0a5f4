namespace Velledex.Dragon.Utility.Settings
{
    /// <summary>
    /// Writes settings.
    /// </summary>
    public interface ISettingsWriter
    {
        /// <summary>
        /// Writes the value.
        /// </summary>
        /// <param name="sectionName">Name of the settings section.</param>
        /// <param name="key">The settings key.</param>
        /// <param name="valueKind">Kind of the value.</param>
        /// <param name="value">The value.</param>
        void WriteValue(string sectionName, string key, SettingsValueKind valueKind, object value);
    }
}
