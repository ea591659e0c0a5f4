using Velledex.Dragon.Utility.Settings;
using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Common.Configurations
{
    /// <summary>
    /// Used to access the Upgrade Registry Keys.
    /// </summary>
    public class UpgradeRegistrySettings : ISettings
    {
        private RegistrySettings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeRegistrySettings"/> class and
        /// refreshes the registry settings.
        /// </summary>
        public UpgradeRegistrySettings()
        {
            Refresh();
        }

       
        /// <summary>
        /// Gets the value from current configuration settings.
        /// </summary>
        /// <param name="key">The key for the value to retrieve.</param>
        /// <returns>The value of the specified key, or null if the key does not exist.</returns>
        public string GetValue(object key)
        {
            // Only an exact KeyValuePair<string, string> is accepted, holding a value name and a
            // default. Any other key type yields an empty string rather than null.
            if (key.GetType() != typeof(KeyValuePair<string, string>))
            {
                return string.Empty;
            }

            var registryKeyPair = (KeyValuePair<string, string>)key;
            var valueName = registryKeyPair.Key;
            var defaultValue = registryKeyPair.Value;

            // The default in the pair's Value is passed to ReadValue together with the value name,
            // and the result is expanded for environment variables.
            return Environment.ExpandEnvironmentVariables(_settings.ReadValue<string>(valueName, defaultValue));
        }

        /// <summary>
        /// Refreshes the current configuration settings.
        /// </summary>
        public void Refresh()
        {
            // A new RegistrySettings object is created on each refresh under
            // RegistrySettings.RootPath.
            _settings = new RegistrySettings(RegistrySettings.RootPath, false);
        }
    }
}
