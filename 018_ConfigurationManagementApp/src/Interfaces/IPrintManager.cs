namespace ConfigurationManagementApp.Interfaces
{    
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines the print functionality
    /// </summary>
    public interface IPrintManager
    {
        /// <summary>
        /// This is where instance of MainWindow class is held and passed to ConfigurationManagerView
        /// for use.
        /// </summary>
        MainWindow MainWindowPrint
        {
            // The contract has a getter only, so callers cannot replace the window through this
            // interface; it also ties every print manager to the MainWindow type.
            get;
        }

        /// <summary>
        /// This method Prints the configuraitons by calling the native methods to 
        /// print through the port set in the settings. It uses the configurationPrintFile 
        /// by Velledex systems to print and cut the document
        /// </summary>
        /// <param name="configFilesNames">List of selected config Names</param>
        /// <param name="configFilesContents">Content in the config names</param>
        /// <returns>True if success</returns>
        bool PrintConfiguration(List<string> configFilesNames, List<string> configFilesContents);
    }
}
