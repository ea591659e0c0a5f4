using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using UpgradeStudio.Model;

namespace UpgradeStudio
{
    /// <summary>
    /// The settings manager class.
    /// </summary>
    internal class SettingsManager : ISettingsManager
    {
        #region Fields and Constants

        private const string _applicationName = "UpgradeStudio";

        private ISettings _settings;

        private ILogger _logger;

        private string _path;

        private string _xmlSettingsRootPath;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings"></param>
        public SettingsManager(ISettings settings)
        {
            _settings = settings;
            _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Settings are saved under the roaming application-data folder, in a subfolder named
            // after the application; the path keeps its trailing separator so a file name can be
            // appended directly.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + _applicationName + "\\";
            _path = path;
            _xmlSettingsRootPath = path;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initial loading of a special file for windows settings.
        /// </summary>
        public ISettings LoadSettings(string xmlSettingsRootPath)
        {
            _logger.Info("Loading settings file : " + xmlSettingsRootPath);
            
             // Default to the internal path.
            if (!String.IsNullOrEmpty(xmlSettingsRootPath))
            {
                // An empty argument keeps the root path from the previous call; on the first call
                // that is the internal settings folder.
                _xmlSettingsRootPath = xmlSettingsRootPath;
            }

            string extension = Path.GetExtension(_xmlSettingsRootPath);
            
            // A path with no extension is taken as a folder, so a file without an extension fails
            // here and a folder whose name contains a dot is read as a file.
            if(extension.Equals(""))    //No file extension. Path points to directory
            {
                // Every file in the folder is parsed as settings XML, whatever its extension; one
                // bad file throws and stops the load partway.
                var archiveFiles = Directory.EnumerateFiles(_xmlSettingsRootPath);

                foreach (var fileSource in archiveFiles)
                {
                    var fileAsString = File.ReadAllText(fileSource);

                    //deserialize it on a separate model
                    UpgradeStudioSettings upSettings = XmlToolkit.ConvertXmlToObject<UpgradeStudioSettings>(fileAsString);

                    foreach (Setting setting in upSettings.SettingsList)
                    {
                        // Settings are appended, not merged: loading twice or loading overlapping
                        // files leaves duplicate keys in the list.
                        _settings.SettingsList.Add(setting);
                    }
                }
            }
            else        //File extension exists. Path points to a single file that needs to be loaded.
            {
            
                var fileAsString = File.ReadAllText(_xmlSettingsRootPath);

                //deserialize it on a separate model
                UpgradeStudioSettings upSettings = XmlToolkit.ConvertXmlToObject<UpgradeStudioSettings>(fileAsString);

                foreach (Setting setting in upSettings.SettingsList)
                {
                    _settings.SettingsList.Add(setting);
                }
            }

            return _settings;
        }


        /// <summary>
        /// Add setting to the settings list
        /// </summary>
        public void WriteSetting(Setting setting)
        {
            // Adds without checking for an existing key.
            _settings.SettingsList.Add(setting);
        }


        /// <summary>
        /// Write all settings to file.
        /// </summary>
        public void UpdateSettingsFile()
        {
            try
            {
                var path = _path + _applicationName + ".xml";
                _logger.Info("Updating settings file : " + path);

                var tempPath = path + ".tmp";
                // Any exception is logged and passed on to the caller.
                XmlToolkit.ConvertObjectToXmlAndSaveToFile(_settings, tempPath);

                if (File.Exists(path))
                {
                    // The old file is deleted only after the new content has been written.
                    File.Delete(path);
                }
                File.Move(tempPath, path);
            }
            catch (Exception ex)
            {
                _logger.Info("Failed to update settings file : " + ex.Message);
                throw;
            } 
        }
        

        /// <summary>
        /// Clear settings list
        /// </summary>
        public void ClearSettings()
        {
            _settings.SettingsList.Clear();
        }
        
        /// <summary>
        /// Read setting
        /// </summary>
        public Setting ReadSettingByKey(string key)
        {
            // Only the first setting with a matching key is returned, and null when none matches;
            // the key comparison is ordinal and case-sensitive.
            return _settings.SettingsList.FirstOrDefault(setting => setting.Key == key);
        }


        /// <summary>
        /// Retreive app settings
        /// </summary>
        public ISettings RetreiveSettings()
        {
            return _settings;
        }

        #endregion
    }
}
