using System;

namespace Velledex.Dragon.Utility.Settings
{
    /// <summary>
    /// Generalized settings access interface.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Occurs when a setting value is changed.
        /// </summary>
        event EventHandler<SettingChangedEventArgs> SettingChanged;

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="key">The key.</param>
        /// <param name="valueKind">Kind of the value.</param>
        object ReadValue(string sectionName, string key, SettingsValueKind valueKind);

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="key">The key.</param>
        T ReadValue<T>(string sectionName, string key);

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="key">The key.</param>
        /// <param name="valueKind">Kind of the value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Value corresponding to the key, or <b>defaultValue</b> in a case when key not found</returns>
        object ReadValue(string sectionName, string key, SettingsValueKind valueKind, object defaultValue);

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Value corresponding to the key, or <b>defaultValue</b> in a case when key not found</returns>
        T ReadValue<T>(string sectionName, string key, T defaultValue);
    }
}
