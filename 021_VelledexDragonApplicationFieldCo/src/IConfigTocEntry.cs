using System;
using System.Xml;

namespace Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc
{
    /// <summary>
    /// One index record. Its values are stored as XML attributes, so the numbers are kept as
    /// decimal text.
    /// </summary>
    public interface IConfigTocEntry
    {
        /// <summary>
        /// Config filename for this ConfigTocEntry
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Device tag
        /// </summary>
        string Tag { get; set; }
        /// <summary>
        /// Device descriptor.
        /// </summary>
        string Descriptor { get; set; }
        /// <summary>
        /// The kind of this config (user config or config loaded from a device).
        /// </summary>
        ConfigKind Kind { get; set; }
        /// <summary>
        /// Manufacturer string
        /// </summary>
        string MfgId { get; set; }
        /// <summary>
        /// Manufacturer id number
        /// </summary>
        string MfgIdNum { get; set; }
        /// <summary>
        /// Device type string
        /// </summary>
        string DevType { get; set; }
        /// <summary>
        /// Device type number.
        /// </summary>
        string DevTypeNum { get; set; }
        /// <summary>
        /// Device revision number.
        /// </summary>
        string DevRev { get; set; }
        /// <summary>
        /// Date that the config was last modified.
        /// </summary>
        DateTime DateModified { get; set; }
        /// <summary>
        /// Protocol
        /// </summary>
        string Protocol { get; set; }
        /// <summary>
        /// Protocol revision number
        /// </summary>
        string ProtocolRev { get; set; }
        /// <summary>
        /// Id of the device that was configured.
        /// </summary>
        string DevId { get; set; }

        /// <summary>
        /// From this ConfigTocEntry, create a Xml node in this XmlDocument and parent node.
        /// If no errors that prevent creation, return true.  Otherwise, return false.
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <param name="parentnode"></param>
        /// <param name="sync"></param>
        /// <returns></returns>
        bool Serialize(XmlDocument xmldoc, XmlNode parentnode, bool sync = false);

        /// <summary>
        /// Updates the node values with this object's properties' values.
        /// Returns true unless an error occurs.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        bool SerializeUpdate(XmlNode node, bool sync = false);

        /// <summary>
        /// Overwrites an existing node's attributes with this entry's values, without touching the
        /// configuration file. Returns false if any attribute is missing from the node.
        /// </summary>
        bool ReplaceConfigEntry(XmlNode node);
    }
}
