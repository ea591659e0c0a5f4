namespace ConfigurationManagementApp.Interfaces
{
    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
    using System.Collections.Generic;

    /// <summary>
    /// Implements the IFileManager Interface.
    /// </summary>
    public interface IFileManager : IManager
    {
        /// <summary>
        /// This function is used to read the size of the 
        /// static data file.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>File size</returns>
        ulong GetFileSize(string fileName);

        /// <summary>
        /// This function updates the TOC txt file with the specified
        /// FDI package after their upload from the field device(s).
        /// </summary>
        /// <param name="tocEntry">
        /// TOC entry to be added.
        /// </param>
        /// <param name="fileName">
        /// Config file name.
        /// </param>
        void UpdateTocForAdd(IConfigTocEntry tocEntry, string fileName);

        /// <summary>
        /// This function  updates the Toc file on deletion of a FDI package.
        /// </summary>
        /// <param name="strFile">The file to delete.</param>
        void UpdateTocForDelete(string strFile);

        /// <summary>
        /// This function deletes the Device Configuration
        /// </summary>
        /// <param name="configName">Config filename</param>
        /// <returns> True if delete valid</returns>
        bool DeleteConfig(string configName);

        /// <summary>
        /// Returns the list of files located in the given directory path.
        /// </summary>
        /// <param name="pcDirPath">Path of the directory to get the list from.</param>
        /// <returns>List of the files in the given directory path.</returns>
        List<IConfigTocEntry> ReadPcFolder(string pcDirPath);
    }
}
