/*
 * Loads a list of configuration table-of-contents entries from a PC folder through a file manager,
 * then answers name lookups and file-existence checks and forwards deletions to the file manager.
 * PcDirPath must be set and Init called first; until then the list is null, and GetTocEntry would
 * throw when it calls Find.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Utility.Log;
using ConfigurationManagementApp.Properties;
using ConfigurationManagementApp.Interfaces;

namespace ConfigurationManagementApp.BaseClasses
{
    class PcPlatform : IPcPlatform
    {
        #region Private Variables
        private readonly IFileManager _objFileManager;
        private List<IConfigTocEntry> _configList = null;

        private readonly ILog _logger;
        #endregion
        public string PcDirPath { get; set; }

        public PcPlatform(IFileManager fileManager, ILog logger)
        {
            this._objFileManager = fileManager;
            this._logger = logger;
        }

        public void Init()
        {
            // PcDirPath is read once here, so a later change to it takes effect only when Init
            // runs again.
            _configList = _objFileManager.ReadPcFolder(PcDirPath);
        }

        public List<IConfigTocEntry> GetConfigList()
        {
            return this._configList;
        }
        
        public bool DoesFileExist(string destDirPath, string fileName)
        {
            var fileExist = false;
            try
            {
                // A null, empty or missing directory gives false without checking the file, and
                // any exception is logged and also gives false.
                if (!string.IsNullOrEmpty(destDirPath) && Directory.Exists(destDirPath))
                {
                    fileExist = File.Exists(Path.Combine(destDirPath, fileName));
                }
            }
            catch (Exception e)
            {
                fileExist = false;
                _logger.Error("{0}", e.Message + e.StackTrace);
            }
            return fileExist;
        }

        public IFileManager GetFileManagerHandle()
        {
            return _objFileManager;
        }

        public IConfigTocEntry GetTocEntry(string confName)
        {
            // Every occurrence of the hcfConfigEx text is removed before the exact, case-sensitive
            // match; Find returns the first match or null.
            confName = confName.Replace(Resources.hcfConfigEx, "");
            var configEntry = this._configList.Find(entry => entry.Name == confName);
            return configEntry;
        }
        
        public void DeleteTocEntry(string configName)
        {
            // The cached _configList is not updated here, so a deleted entry can still be found
            // until Init reruns.
            this._objFileManager.UpdateTocForDelete(configName);
        }
    }
}
