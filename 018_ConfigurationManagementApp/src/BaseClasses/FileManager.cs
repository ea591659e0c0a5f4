/*
 * Reads, writes, sizes and deletes config files on the PC, and keeps a table of contents for a PC
 * folder in step with them. ReadPcFolder creates that table, and UpdateTocForAdd and
 * UpdateTocForDelete both use it, so ReadPcFolder must be called before either of them. Reads go
 * through FileEncryption to recover the original content, then pass through
 * GlobalData.NeutralizeRestrictedXmlChar. ReadConfig, WriteConfig and UpdateTocForAdd log
 * exceptions and return an empty string, false or nothing instead of throwing. DeleteConfig and
 * UpdateTocForDelete have no catch, so their exceptions reach the caller.
 */
namespace ConfigurationManagementApp.BaseClasses
{
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
    using Properties;
    using Velledex.Dragon.Utility.Log;

    public class FileManager: IFileManager, IManager
    {
        #region Data Members

        /// <summary>
        /// Null until ReadPcFolder runs; each ReadPcFolder call replaces it with a table for the
        /// given folder.
        /// </summary>
        private IConfigToc _configToc;
        private readonly ILog _logger;
        public IConfigEncryption FileEncryption { get; private set; }
        #endregion

        #region C'tor
        public FileManager(ILog logger)
        {
            FileEncryption = new ConfigEncryption();
            _logger = logger;
        }

        #endregion

        #region Public Methods

        public string ReadConfig(string filePath)
        {
            string configData = string.Empty;
            try
            {
                if (File.Exists(filePath))
                {
                    // Returns an empty string when the file is missing; otherwise the content
                    // recovered by FileEncryption, with its restricted characters neutralized.
                    configData = GlobalData.NeutralizeRestrictedXmlChar(FileEncryption.GetFileOriginalContent(filePath));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
                configData = "";
            }
            return configData;
        }

        public bool WriteConfig(string configName, string configData)
        {
            bool retVal = false;
            try
            {
                // A null or empty name or data writes nothing and returns false; the data is
                // written as given, replacing any existing file.
                if (!string.IsNullOrEmpty(configName) && !string.IsNullOrEmpty(configData))
                {
                    File.WriteAllText(configName, configData);
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// The size of a PC file in bytes, or 0 when it does not exist.
        /// </summary>
        public ulong GetFileSize(string fileName)
        {
            return File.Exists(fileName) ? (ulong)new FileInfo(fileName).Length : 0;
        }

        /// <summary>
        /// A missing file returns false; errors raised by File.Delete are not caught.
        /// </summary>
        public bool DeleteConfig(string completeFileName)
        {
            bool isConfigDeleted = false;
            if (File.Exists(completeFileName))
            {
                File.Delete(completeFileName);
                isConfigDeleted = true; 
            }
            return isConfigDeleted;
        }

        public List<IConfigTocEntry> ReadPcFolder(string pcDirPath)
        {
            List<IConfigTocEntry> retVal = null;
            // syncFiles is false, and the update methods also pass false, so table changes are not
            // synced to files.
            _configToc = new ConfigToc(pcDirPath, syncFiles: false);
            if (_configToc != null)
            {
                retVal = _configToc.Get();
            }
            return retVal;
        }

        /// <summary>
        /// Update PC toc. Adding a new entry or modify an existing entry by same name
        /// </summary>
        /// <param name="tocEntry"></param>
        /// <param name="fileName"></param>
        public void UpdateTocForAdd(IConfigTocEntry tocEntry, string fileName)
        {
            try
            {
                IConfigTocEntry existingEntry = null;
                try
                {
                    //If this does not throw an exception then "Add" command will fail
                    //as element exists.  Update in this case
                    //otherwise add a new entry.
                    existingEntry = _configToc.Get(tocEntry.Name);
                }
                catch(Exception){}
                if (existingEntry == null)
                {
                    _configToc.Add(tocEntry, false);
                }
                else
                {
                    // With a file name, a copy of the existing entry's metadata is added as a new
                    // entry named after the file, minus the extension, and the existing entry is
                    // kept. For example, "Copy" plus the extension adds "Copy" with the same
                    // device fields. Without a file name, the existing entry is replaced by
                    // tocEntry.
                    if (fileName != null)
                    {
                        string updatedName = fileName.Replace(Resources.hcfConfigEx, "");
                        IConfigTocEntry entry = new ConfigTocEntry();
                        entry.DateModified = existingEntry.DateModified;
                        entry.Descriptor = existingEntry.Descriptor;
                        entry.DevRev = existingEntry.DevRev;
                        entry.DevType = existingEntry.DevType;
                        entry.DevTypeNum = existingEntry.DevTypeNum;
                        entry.Kind = existingEntry.Kind;
                        entry.MfgId = existingEntry.MfgId;
                        entry.MfgIdNum = existingEntry.MfgIdNum;
                        entry.Tag = existingEntry.Tag;
                        entry.DevId = existingEntry.DevId;
                        entry.ProtocolRev = existingEntry.ProtocolRev;
                        entry.Name = updatedName;
                        _configToc.Add(entry, false);
                    }
                    else
                    {
                        _configToc.Update(existingEntry.Name, tocEntry, sync: false);
                    }
                }
            }
            catch(Exception ex)
            {
                // The caller gets no result, so a failed add or update is visible only in the log.
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
        }

        public void UpdateTocForDelete(string strFile)
        {
            if (!string.IsNullOrEmpty(strFile))
            {
                // Both the lookup and the delete use the name without the extension, and the
                // delete happens only when the entry found has a non-empty name.
                IConfigTocEntry entry = _configToc.Get(strFile.Replace(Resources.hcfConfigEx, ""));
                if (!string.IsNullOrEmpty(entry.Name))
                {
                    _configToc.Delete(strFile.Replace(Resources.hcfConfigEx, ""));
                }
            }
        }

        #endregion
    }
}
