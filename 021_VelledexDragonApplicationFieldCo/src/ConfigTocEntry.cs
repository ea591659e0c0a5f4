/*
 * Holds one index entry's device and config fields and moves them to and from the attributes of a
 * ConfigTocEntry XML element. An entry can be built empty, from an index element, or from the same
 * element embedded in a config file under /DataSource/SystemIds/SystemId. Serialize appends a new
 * element, while ReplaceConfigEntry and SerializeUpdate overwrite an existing one, which must
 * already carry every attribute. With sync set, the entry is also written into its own config
 * file, found from Protocol and Name.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc
{
    public class ConfigTocEntry : IConfigTocEntry
    {
        /// <summary>
        /// Read back with this same format under the current culture; a value that does not
        /// match makes Init fall back to the current time.
        /// </summary>
        private const string DateModifiedFormat = "MM/dd/yy H:mm:ss zzz";

        /// <summary>
        /// Config filename for this ConfigTocEntry
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Device tag
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// Device descriptor
        /// </summary>
        public string Descriptor { get; set; }
        /// <summary>
        /// The kind of this config (user config or config loaded from a device).
        /// </summary>
        public ConfigKind Kind { get; set; }
        /// <summary>
        /// Manufacturer string
        /// </summary>
        public string MfgId { get; set; }
        /// <summary>
        /// Manufacturer id number
        /// </summary>
        public string MfgIdNum { get; set; }
        /// <summary>
        /// Device type string
        /// </summary>
        public string DevType { get; set; }
        /// <summary>
        /// Device type number.
        /// </summary>
        public string DevTypeNum { get; set; }
        /// <summary>
        /// Device revision number.
        /// </summary>
        public string DevRev { get; set; }
        /// <summary>
        /// Protocol name. Syncronize passes it to ConfigToc.GetPath to find the config folder, so
        /// it must match the names used there, such as HART or FF.
        /// </summary>
        public string Protocol { get; set; }
        /// <summary>
        /// Protocol revision number.
        /// </summary>
        public string ProtocolRev { get; set; }
        /// <summary>
        /// Date that the config was last modified.
        /// </summary>
        public DateTime DateModified { get; set; }
        /// <summary>
        /// Id of the device that was configured.  
        /// </summary>
        public string DevId { get; set; }

        /// <summary>
        /// Sets empty strings, User kind and the current time, so that a new entry serializes with
        /// every attribute present.
        /// </summary>
        public ConfigTocEntry()
        {
            Name = "";
            Tag = "";
            Descriptor = "";
            Kind = ConfigKind.User;
            MfgId = "";
            MfgIdNum = "";
            DevType = "";
            DevTypeNum = "";
            DevRev = "";
            Protocol = "";
            ProtocolRev = "";
            DateModified = DateTime.Now;
            DevId = "";
        }

        /// <summary>
        /// Throws if the node lacks any attribute that Init reads.
        /// </summary>
        public ConfigTocEntry(XmlNode node)
        {
            Init(node);
        }

        public ConfigTocEntry(string filepath)
        {
            // Any failure, such as a missing file, element or attribute, is swallowed. The default
            // constructor does not run, so unset strings stay null and DateModified keeps
            // DateTime.MinValue.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filepath);
                XmlNode node = doc.SelectSingleNode("/DataSource/SystemIds/SystemId/ConfigTocEntry");
                this.Init(node);
            }
            catch
            {
            }
        }

        private void Init(XmlNode node)
        {
            // Every attribute is required. A missing one yields a null XmlAttribute and a
            // NullReferenceException, which leaves the later properties unset.
            this.Name = node.Attributes[TocConstants.AttrName].Value;
            this.MfgId = node.Attributes[TocConstants.AttrMfgId].Value;
            this.DevType = node.Attributes[TocConstants.AttrDevType].Value;
            this.DevRev = node.Attributes[TocConstants.AttrDevRev].Value;
            this.Protocol = node.Attributes[TocConstants.AttrProtocol].Value;
            this.ProtocolRev = node.Attributes[TocConstants.AttrProtocolRev].Value;
            this.Tag = node.Attributes[TocConstants.AttrTag].Value;
            this.Descriptor = node.Attributes[TocConstants.AttrDescriptor].Value;
            this.DevId = node.Attributes[TocConstants.AttrDevId].Value;

            string kindStr = node.Attributes[TocConstants.AttrKind].Value;
            // Uses an exact, case-sensitive match on Device; any other text reads as User.
            this.Kind = kindStr.Equals(TocConstants.AttrKindDevice) ? ConfigKind.Device : ConfigKind.User;

            this.MfgIdNum = node.Attributes[TocConstants.AttrMfgIdNum].Value;
            this.DevTypeNum = node.Attributes[TocConstants.AttrDevTypeNum].Value;
            
            try
            {
                
                // Only the date has its own fallback, since its text depends on the culture it was
                // written under.
                this.DateModified = DateTime.ParseExact(node.Attributes[TocConstants.AttrDateModified].Value,
                    DateModifiedFormat, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                this.DateModified = DateTime.Now;
            }
        }

        public bool Serialize(XmlDocument xmldoc, XmlNode parentnode, bool sync = false)
        {
            bool ret = true;

            try
            {
                XmlElement configNode = xmldoc.CreateElement(TocConstants.ConfigNode);
                // The element is attached before its attributes are added, so it is already in the
                // parent if a later step throws.
                parentnode.AppendChild(configNode);

                AddAttribute(xmldoc, configNode, TocConstants.AttrName, this.Name);
                AddAttribute(xmldoc, configNode, TocConstants.AttrMfgId, this.MfgId);
                AddAttribute(xmldoc, configNode, TocConstants.AttrMfgIdNum, this.MfgIdNum);
                AddAttribute(xmldoc, configNode, TocConstants.AttrDevType, this.DevType);
                AddAttribute(xmldoc, configNode, TocConstants.AttrDevTypeNum, this.DevTypeNum);
                AddAttribute(xmldoc, configNode, TocConstants.AttrDevRev, this.DevRev);
                AddAttribute(xmldoc, configNode, TocConstants.AttrProtocol, Protocol);
                AddAttribute(xmldoc, configNode, TocConstants.AttrProtocolRev, this.ProtocolRev);
                AddAttribute(xmldoc, configNode, TocConstants.AttrTag, this.Tag);
                AddAttribute(xmldoc, configNode, TocConstants.AttrDescriptor, this.Descriptor);

                // Simulate has no text of its own and is stored as User.
                AddAttribute(xmldoc, configNode, TocConstants.AttrKind, 
                    this.Kind == ConfigKind.Device ? TocConstants.AttrKindDevice : TocConstants.AttrKindUser);

                // Formatted under the current culture, which matches how Init parses it back.
                AddAttribute(xmldoc, configNode, TocConstants.AttrDateModified, DateModified.ToString(DateModifiedFormat));
                AddAttribute(xmldoc, configNode, TocConstants.AttrDevId, this.DevId);

                // The entry is written into the index first and then copied into the config file.
                // A failed copy is ignored and does not change the result.
                if (sync)
                {
                    Syncronize();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        public bool ReplaceConfigEntry(XmlNode node)
        {
            bool ret = true;
            try
            {
                // Overwrites the attributes of an existing element without touching the config
                // file. Returns false if any attribute is missing.
                this.UpdateAttributes(node);
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        public bool SerializeUpdate(XmlNode node, bool sync = false)
        {
            bool ret = true;
            try
            {
                this.UpdateAttributes(node);
                if (sync)
                {
                    this.Syncronize();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        private void Syncronize()
        {
            // Update the config toc entry in the config file
            try
            {
                // The config file is Name.xml in the protocol's folder, resolved through the
                // registry lookup in ConfigToc.GetPath.
                string filepath = ConfigToc.GetPath(Protocol) + "/" + Name + ".xml";
                XmlDocument doc = new XmlDocument();
                doc.Load(filepath);
                XmlNode node = doc.SelectSingleNode("/DataSource/SystemIds/SystemId/ConfigTocEntry");
                // Called without sync so that it does not call back into Syncronize. The embedded
                // element must already carry every attribute.
                this.SerializeUpdate(node);
                // Load and save errors are dropped, so the index update stands either way.
                doc.Save(filepath);
            }
            catch
            {
            }
        }

        private static void AddAttribute(XmlDocument xmldoc, XmlNode node, string attribute, string value)
        {
            // The attribute is created through the owning document, as XmlDocument requires.
            XmlAttribute xmlAttribute = xmldoc.CreateAttribute(attribute);
            xmlAttribute.Value = value;
            node.Attributes.Append(xmlAttribute);
        }

        private static void UpdateAttribute(XmlNode node, string attribute, string value)
        {
            node.Attributes[attribute].Value = value;
        }

        private void UpdateAttributes(XmlNode node)
        {
            // Sets the attributes in place rather than adding them. Each attribute must exist, or
            // a NullReferenceException stops the update partway and leaves the earlier attributes
            // changed.
            node.Attributes[TocConstants.AttrName].Value = this.Name;
            node.Attributes[TocConstants.AttrMfgId].Value = this.MfgId;
            node.Attributes[TocConstants.AttrMfgIdNum].Value = this.MfgIdNum;
            node.Attributes[TocConstants.AttrDevType].Value = this.DevType;
            node.Attributes[TocConstants.AttrDevTypeNum].Value = this.DevTypeNum;
            node.Attributes[TocConstants.AttrDevRev].Value = this.DevRev;
            node.Attributes[TocConstants.AttrProtocol].Value = this.Protocol;
            node.Attributes[TocConstants.AttrProtocolRev].Value = this.ProtocolRev;
            node.Attributes[TocConstants.AttrTag].Value = this.Tag;
            node.Attributes[TocConstants.AttrDescriptor].Value = this.Descriptor;
            node.Attributes[TocConstants.AttrKind].Value = 
                this.Kind == ConfigKind.Device ? TocConstants.AttrKindDevice : TocConstants.AttrKindUser;
            // Uses the same culture-dependent format as Serialize, so that Init can parse it back.
            node.Attributes[TocConstants.AttrDateModified].Value = this.DateModified.ToString(DateModifiedFormat);
            node.Attributes[TocConstants.AttrDevId].Value = this.DevId;
        }
    }
}
