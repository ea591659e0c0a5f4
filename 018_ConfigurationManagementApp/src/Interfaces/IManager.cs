namespace ConfigurationManagementApp.Interfaces
{
    /// <summary>
    /// Defines the standard interface implemented by the Manager.
    /// </summary>
    public interface IManager
    {
        /// <summary>
        /// Gets the File encryption handle
        /// </summary>
        IConfigEncryption FileEncryption { get; }

        /// <summary>
        /// This function reads the configuration from the pc
        /// </summary>
        /// <param name="configName">Config Filename</param>
        /// <returns>Content in the config file</returns>
        string ReadConfig(string configName);

        /// <summary>
        /// This function writes the configuration to the pc
        /// It also updates the TOC to indicate that configuration is written
        /// </summary>
        /// <param name="configName">Config filename</param>
        /// <param name="configData">Device configuraiton content</param>
        /// <returns>True if success otherwise false</returns>
        bool WriteConfig(string configName, string configData);
    }
}
