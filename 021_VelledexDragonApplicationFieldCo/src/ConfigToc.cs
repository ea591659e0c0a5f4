/*
 * Keeps an XML index of the device configuration files stored in one folder per protocol, and lets
 * callers list, look up, add, update and delete its entries. A constructor picks the folder,
 * either from the registry or from a given path, and then loads ConfigToc.xml from it; when the
 * file is absent, it creates an empty index. Queries run XPath over the in-memory XmlDocument and
 * wrap each matched element in a ConfigTocEntry. Every successful change is written to disk at
 * once through Save. The entry objects read and write their own attributes, and with sync set they
 * also copy themselves into the matching config file.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc
{
    public class ConfigToc : IConfigToc
    {
        /// <summary>
        /// Folder that holds ConfigToc.xml and the config files. It stays null when the path
        /// constructor gets an empty path, and Save then writes nothing.
        /// </summary>
        private readonly string _configPath;

        /// <summary>
        /// In-memory index document. All queries and edits work on it, and Save persists it.
        /// </summary>
        private XmlDocument _configToc;
        /// <summary>
        /// The ConfigTOC element that entries are appended to and removed from. It is set by
        /// LoadTocXmlFile or CreateNew.
        /// </summary>
        private XmlNode _rootNode;

        public ConfigToc(Protocol protocol, bool syncFiles)
        {
            // The enum name, HART or FF, serves as both the registry value name and the default
            // folder name.
            this._configPath = GetPath(protocol.ToString());
            this.LoadTocXmlFile(syncFiles);
        }

        public ConfigToc(string filePath, bool syncFiles)
        {
            // With an empty path nothing is loaded, so the document stays null.
            if (!string.IsNullOrEmpty(filePath))
            {
                this._configPath = filePath;
                this.LoadTocXmlFile(syncFiles);
            }
        }

        public string GetTocXml()
        {
            StringWriter sWriter = new StringWriter();
            // Writes the whole document, including the Version element, into an in-memory string.
            XmlTextWriter xWriter = new XmlTextWriter(sWriter);
            this._configToc.WriteTo(xWriter);
            return sWriter.ToString();
        }

        public string GetPath()
        {
            return this._configPath;
        }

        public static string GetPath(string protocol)
        {
            // Fallback folder for the protocol, used when the registry key or value is missing.
            // For example, HART gives \NANDData\DevConfig\HART.
            string ret = @"\NANDData\DevConfig\" + protocol;       // default

            // A string value under this HKLM key, named after the protocol, overrides the default.
            // Surrounding whitespace is trimmed.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Velledex Process Management\\DeviceConfiguration\\");
            if (key != null)
            {
                object value = key.GetValue(protocol);
                if (value != null)
                {
                    string configPath = value.ToString();
                    configPath = configPath.Trim();
                    ret = configPath;
                }
            }
            return ret;
        }

        public List<IConfigTocEntry> Get()
        {
            // Matches ConfigTocEntry elements at any depth, not only direct children of the root.
            XmlNodeList nodes = this._configToc.GetElementsByTagName(TocConstants.ConfigNode);
            return this.CreateList(nodes);
        }

        public List<IConfigTocEntry> Get(string mfgid, string devtype)
        {
            // Both attributes are compared as strings, so the numbers must match textually, with
            // no leading zeros or hex. The uint overloads pass decimal text.
            string xpath = "/" + TocConstants.ConfigRootNode + "/" +
                            TocConstants.ConfigNode +
                            "[@" + TocConstants.AttrMfgIdNum + "=" + XPathLiteral(mfgid) + "]" +
                            "[@" + TocConstants.AttrDevTypeNum + "=" + XPathLiteral(devtype) + "]";

            XmlNodeList nodes = this._configToc.SelectNodes(xpath);
            return this.CreateList(nodes);
        }

        public List<IConfigTocEntry> Get(uint mfgid, uint devtype, uint devrev, uint protocolrev)
        {
            // protocolrev = 7.yy.zz
            List<IConfigTocEntry> configs = this.Get(mfgid, devtype, devrev);

            // For protocol revision 7 and above, entries filed under the low byte of the device
            // type are added as well. For example, devtype 0xE0A5 also looks up DevTypeNum 165
            // (0xA5).
            if (protocolrev >= 7)
            {
                uint shortdevtype = devtype & 0xff;
                List<IConfigTocEntry> sdevconfigs = this.Get(mfgid, shortdevtype, devrev);
                configs.AddRange(sdevconfigs);
            }
            return configs;
        }

        private List<IConfigTocEntry> Get(uint mfgid, uint devtype, uint devrev)
        {
            List<IConfigTocEntry> configrevs = new List<IConfigTocEntry>();

            // Keeps entries whose DevRev is at or below the device's revision. A DevRev that is
            // not an unsigned integer makes uint.Parse throw, and that entry is skipped. With
            // devrev 5, entries at DevRev 3, 5 and 7 yield the first two.
            List<IConfigTocEntry> configs = this.Get(mfgid.ToString(), devtype.ToString());
            foreach(IConfigTocEntry config in configs)
            {
                try
                {
                    uint configrev = uint.Parse(config.DevRev);
                    if (configrev <= devrev)
                    {
                        configrevs.Add(config);
                    }
                }
                catch
                {
                }
            }

            return configrevs;
        }

        public IConfigTocEntry Get(string name)
        {
            ConfigTocEntry entry = null;

            // Names are compared in a loop rather than in XPath so that the match ignores case.
            // The first match wins, and null is returned when none matches.
            string xpath = "/" + TocConstants.ConfigRootNode + "/" + TocConstants.ConfigNode;

            XmlNodeList nodes = this._configToc.SelectNodes(xpath);

            foreach (XmlNode node in nodes)
            {
                string s = node.Attributes[TocConstants.AttrName].Value;
                if(string.Equals(s, name, StringComparison.OrdinalIgnoreCase))
                {
                    entry = new ConfigTocEntry(node);
                    break;
                }
            }
            return entry;
        }

        public bool Add(IConfigTocEntry tocentry, bool sync = false)
        {
            bool ret = false;

            // Does TOC entry with same name already exist?
            string xpath = "/" + TocConstants.ConfigRootNode + "/" + TocConstants.ConfigNode +
                           "[@" + TocConstants.AttrName + "=" + XPathLiteral(tocentry.Name) + "]";
            // The XPath name test is case-sensitive, unlike Get(string name).
            XmlNode node = this._configToc.SelectSingleNode(xpath);

            // If no entry has this name, a new element is appended. Otherwise the existing
            // element's attributes are overwritten, and sync is not applied on that path.
            if (node == null)
            {
                ret = tocentry.Serialize(this._configToc, this._rootNode, sync);
            }
            else
            {
                ret = tocentry.ReplaceConfigEntry(node);
            }

            // The index is written to disk only when the entry change succeeded.
            if (ret)
            {
                this.Save();
            }

            return ret;
        }

        public bool Add(string configpath)
        {
            // Builds the entry from the ConfigTocEntry element inside the config file at this
            // path.
            ConfigTocEntry tocentry = new ConfigTocEntry(configpath);
            return this.Add(tocentry);
        }

        public bool Update(string name, IConfigTocEntry configtocentry, bool sync = false)
        {
            bool ret = false;

            string xpath = "/" + TocConstants.ConfigRootNode + "/" + TocConstants.ConfigNode +
                           "[@" + TocConstants.AttrName + "=" + XPathLiteral(name) + "]";

            XmlNode node = this._configToc.SelectSingleNode(xpath);

            // Returns false only when no entry has this name.
            if (node != null)
            {
                configtocentry.SerializeUpdate(node, sync);
                this.Save();

                ret = true;
            }

            return ret;
        }

        public bool Delete(string name)
        {
            bool ret = false;

            string xpath = "/" + TocConstants.ConfigRootNode + "/" + TocConstants.ConfigNode +
                           "[@" + TocConstants.AttrName + "=" + XPathLiteral(name) + "]";
            XmlNode node = this._configToc.SelectSingleNode(xpath);

            if (node != null)
            {
                // Removes only the index entry; the config file itself stays on disk.
                this._rootNode.RemoveChild(node);
                this.Save();

                ret = true;
            }

            return ret;
        }

        //================================================================================
        // Private methods
        //================================================================================
        private void LoadTocXmlFile(bool syncConfigToToc)
        {
            try
            {
                // Makes sure the folder exists so later saves can write into it. The call has no
                // effect if the folder is already there.
                Directory.CreateDirectory(this._configPath);

                string configTocFile = this._configPath + @"\" + TocConstants.ConfigTocFile;
                if (File.Exists(configTocFile))
                {
                    this._configToc = new XmlDocument();
                    this._configToc.Load(configTocFile);
                    XmlNodeList nodes = this._configToc.GetElementsByTagName(TocConstants.ConfigRootNode);
                    // The root is the first ConfigTOC element in the file.
                    this._rootNode = nodes[0];

                    if (syncConfigToToc)
                    {
                        string xpath = "/" + TocConstants.ConfigRootNode + "/" + TocConstants.ConfigNode;
                        XmlNodeList entryNodes = this._configToc.SelectNodes(xpath);

                        // Entries are copied to a list first, so that removing children does not
                        // disturb the iteration over the XPath result.
                        List<XmlNode> entries = new List<XmlNode>();
                        foreach (XmlNode entryNode in entryNodes)
                        {
                            entries.Add(entryNode);
                        }

                        foreach (XmlNode node in entries)
                        {
                            // An entry named X expects a file X.xml in the folder, and entries
                            // without one are dropped. The pruning happens in memory and reaches
                            // disk only on the next Save.
                            string s = this._configPath + @"\" + node.Attributes[TocConstants.AttrName].Value + ".xml";
                            if (!File.Exists(s))
                            {
                                this._rootNode.RemoveChild(node);
                            }
                        }
                    }
                }
                else
                {
                    // There is no index yet, so an empty one is built and saved.
                    this.CreateNew();
                }
            }
            catch (Exception)
            {
                // A load failure on an existing index file is passed on, so the entries on disk are
                // kept; otherwise a new empty index is created and saved.
                if (File.Exists(this._configPath + @"\" + TocConstants.ConfigTocFile))
                {
                    throw;
                }
                this.CreateNew();
            }
        }

        private void VerifyConfigToc(XmlDocument configToc)
        {
        }

        private void CreateNew()
        {
            // A fresh index holds only the root and a Version element with Value 1.0, and it is
            // saved immediately.
            this._configToc = new XmlDocument();

            this._rootNode = this._configToc.CreateElement(TocConstants.ConfigRootNode);
            this._configToc.AppendChild(this._rootNode);

            XmlElement versionNode = this._configToc.CreateElement(TocConstants.ConfigVersion);
            this._rootNode.AppendChild(versionNode);

            this.AddAttribute(versionNode, TocConstants.AttrValue, "1.0");

            this.Save();
        }

        private void Save()
        {
            if (this._configPath != null)
            {
                this._configToc.Save(this._configPath + @"\" + TocConstants.ConfigTocFile);
            }
        }

        private List<IConfigTocEntry> CreateList(XmlNodeList nodes)
        {
            List<IConfigTocEntry> ltoc = new List<IConfigTocEntry>();

            for (int i = 0; i < nodes.Count; i++)
            {
                try
                {
                    // An element missing any attribute that ConfigTocEntry reads makes its
                    // constructor throw, and that element is left out of the list.
                    ltoc.Add(new ConfigTocEntry(nodes[i]));
                }
                catch (Exception)
                {
                }
            }

            return ltoc;
        }

        private void AddAttribute(XmlNode node, string attribute, string value)
        {
            // The attribute is created by the document that owns the node, as XmlDocument
            // requires.
            XmlAttribute xmlAttribute = this._configToc.CreateAttribute(attribute);
            xmlAttribute.Value = value;
            node.Attributes.Append(xmlAttribute);
        }

        private static string XPathLiteral(string value)
        {
            // Null becomes an empty string literal, so it matches only empty attributes.
            if (value == null)
            {
                return "\"\"";
            }
            // XPath 1.0 string literals have no escape character, so double quotes are used unless
            // the value contains one, then single quotes. When both occur, the value is split with
            // concat. For a"b'c this yields concat("a",'"',"b'c").
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
        }
    }
}
