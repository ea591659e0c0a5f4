using System;

namespace Velledex.Dragon.Utility.Settings
{
    /// <summary>
    /// Represents a remote settings object.
    /// </summary>
    public interface ISettingsRemote
    {
        /// <summary>
        /// Occurs when a setting value is changed.
        /// </summary>
        event EventHandler<SettingChangedEventArgs> SettingChanged;

        /// <summary>
        /// Reads the string value.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="key">The key.</param>
        string ReadStringValue(string sectionName, string key);
    }
}
