using System;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace Velledex.InPlant.Common.Configurations
{
    /// <summary>
    /// Used to access application settings from the application config file.
    /// </summary>
    public class AppConfigSettings : ISettings
    {
        /// <summary>
        /// Only the standard appSettings section is read; other sections in the file are ignored.
        /// </summary>
        private const string Region = "appSettings";
        private KeyValueConfigurationCollection _settings;
        private readonly string _configFileName;
        private readonly string _serviceId;
        /// <summary>
        /// Initializes a new instance of the <see cref="AppConfigSettings"/> class, and
        /// refreshes the application settings.
        /// </summary>
        public AppConfigSettings(string configFileName)
        {
            // Stored before Refresh because Refresh builds the file path from it.
            _configFileName = configFileName;
            // Loading in the constructor means a missing file or section throws here, at
            // construction time.
            Refresh();
        }

        /// <summary>
        /// Reads the settings of one service, laid out in the appSettings keys as the registry
        /// settings lay them out: "{serviceId}\{section}\{key}".
        /// </summary>
        public AppConfigSettings(string configFileName, string serviceId)
            : this(configFileName)
        {
            _serviceId = serviceId;
        }

        /// <summary>
        /// Reads a value of the service's section; a missing key throws.
        /// </summary>
        public T ReadValue<T>(string section, string key)
        {
            var name = string.Join("\\", _serviceId, section, key);
            var value = GetValue(name);
            if (value == null)
            {
                throw new ArgumentException(string.Format("The setting {0} does not exist", name));
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the value from current configuration settings.
        /// </summary>
        /// <param name="key">The key for the value to retrieve.</param>
        /// <returns>The value of the specified key, or null if the key does not exist.</returns>
        public string GetValue(object key)
        {
            // Keys are matched against the key's string form with an exact, case-sensitive
            // comparison; if several entries share a key, the first one found wins.
            var setting = key.ToString();
            foreach (KeyValueConfigurationElement element in _settings)
            {
                if (element.Key == setting)
                {
                    // Environment variables in the stored value are expanded on every read, so a
                    // value such as %ProgramData%\x follows the current environment.
                    return Environment.ExpandEnvironmentVariables(element.Value);
                }
            }

            return null;
        }

        /// <summary>
        /// Loads configuration settings from the application config file.
        /// </summary>
        public void Refresh()
        {
            var fileMap = new ExeConfigurationFileMap();
            // The path is resolved against the application base directory, not the working
            // directory. For example, a base of C:\App\ with "Dordanor.config" gives C:\App\Dordanor.config.
            fileMap.ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileName);
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            if (!configuration.HasFile)
            {
                throw new ConfigurationErrorsException("File specified is missing");
            }

            var appSettingsSection = configuration.GetSection(Region) as AppSettingsSection;
            if (appSettingsSection == null)
            {
                throw new ConfigurationErrorsException("Section selected is missing");
            }

            // The collection is replaced as a whole, so readers see either the old settings or the
            // new ones.
            _settings = appSettingsSection.Settings;
        }
    }
}
