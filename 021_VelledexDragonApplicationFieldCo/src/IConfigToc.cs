using System.Collections.Generic;

namespace Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc
{
    /// <summary>
    /// The index of saved configurations for one protocol. Changes are saved to disk as soon as
    /// they succeed.
    /// </summary>
    public interface IConfigToc
    {
        /// <summary>
        /// Returns the path of the NAND flash location for the configs of this protocol.
        /// </summary>
        /// <returns></returns>
        string GetPath();

        /// <summary>
        /// Returns the contents of the ConfigToc as a string of XML.
        /// </summary>
        /// <returns></returns>
        string GetTocXml();
        /// <summary>
        /// Returns a list of all of the configs in the config toc file.
        /// </summary>
        /// <returns></returns>
        List<IConfigTocEntry> Get();
        /// <summary>
        /// Returns the entry with the specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        IConfigTocEntry Get(string name);

        /// <summary>
        /// Returns the list of entries with the given mfgId and devtype.
        /// </summary>
        /// <param name="mfgid"></param>
        /// <param name="devtype"></param>
        /// <returns></returns>
		List<IConfigTocEntry> Get(string mfgid, string devtype);
        /// <summary>
        /// Returns a list of config toc entries for the device whose mfg id, device type, and protocol revision are specified.
        /// As configuration has been enhanced in the past, we need to search for config with a revision number less than 
        /// this device's revision.
        /// </summary>
        /// <param name="mfgid"></param>
        /// <param name="devtype"></param>
        /// <param name="devrev"></param>
        /// <param name="protocolrev"></param>
        /// <returns></returns>
        List<IConfigTocEntry> Get(uint mfgid, uint devtype, uint devrev, uint protocolrev);

        /// <summary>
        /// Adds a new config to the Config Toc file, or replaces the entry
        /// with the same config name if it already exists in the file.
        /// If there is a problem adding the config, then return false.
        /// Success is returned as true.
        /// </summary>
        /// <param name="configtocentry"></param>
        bool Add(IConfigTocEntry configtocentry, bool sync = false);


        /// <summary>
        /// Deletes the specified config.
        /// If there is a problem deleting the config, 
        /// than return false.  Success returns true.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool Delete(string name);

        /// <summary>
        /// Updates the specified config.
        /// If the config toctentry exists, then update it with the config toctentry passed in
        /// If the config is not found, then return false.
        /// Success is returned as true.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="configtocentry"></param>
        /// <returns></returns>
        bool Update(string name, IConfigTocEntry configtocentry, bool sync = false);
    }

}
