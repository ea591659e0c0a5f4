namespace ConfigurationManagementApp.Interfaces
{
    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines the PC platform common methods and member variables.
    /// </summary>
    public interface IPcPlatform
    {
        /// <summary>
        /// Path of the library folder.
        /// </summary>
        string PcDirPath
        {
            // Only the path is exposed here; the interface does not say whether the configuration
            // list or the TOC entries follow it, so each implementation decides how this folder
            // relates to GetConfigList, GetTocEntry and DeleteTocEntry.
            get;
            // The setter is part of the contract, so any holder of an IPcPlatform may repoint the
            // library folder at any time; DoesFileExist still takes its own directory name instead
            // of using this path.
            set;
        }

        /// <summary>
        /// This function initializes the variables
        /// And object used in the file manager.
        /// </summary>
        void Init();

        /// <summary>
        /// This function is to get the list of config files available in the PC.
        /// </summary>
        /// <returns>Config Toc Entry List</returns>
        List<IConfigTocEntry> GetConfigList();

        /// <summary>
        /// This function does checks if the specified root has a file 
        /// with the specified file name.
        /// </summary>
        /// <param name="dirName">Directory name to do recursive search</param>
        /// <param name="fileName">File name to find</param>
        /// <returns>
        /// True: If a file with the specified file name is found
        /// False: it is not found
        /// </returns>
        bool DoesFileExist(string dirName, string fileName);

        /// <summary>
        /// This function provides the handle for file manager object.
        /// </summary>
        /// <returns>File manager handle.</returns>
        IFileManager GetFileManagerHandle();

        /// <summary>
        /// This function searches the Toc List for the specified FDI package
        /// and returns the Toc entry if found.
        /// </summary>
        /// <param name="configName">Config file name.</param>
        /// <returns>
        /// IConfigTocEntry: If FDI package is found returns the Toc entry
        /// otherwise returns a null.
        /// </returns>
        IConfigTocEntry GetTocEntry(string configName);

        /// <summary>
        /// This function deletes the Toc entry for a FDI package.
        /// </summary>
        /// <param name="configName">Config file name.</param>
        void DeleteTocEntry(string configName);
    }
}
