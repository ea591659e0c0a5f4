using System;
using System.Security.AccessControl;
using System.Xml;

using Microsoft.Win32;

using TDC.Common;

namespace TDC.DCOM
{
    /// <summary>
    /// Writes the DCOM node of TDC.xml: the machine-wide DCOM security settings listed in the
    /// embedded DcomSettings.xml, read from the registry. Security descriptors are written in SDDL
    /// form; a value that is not set is written empty.
    /// </summary>
    class DcomManager
    {
        private const string SETTINGS_RESOURCE = "TDC.DCOM.DcomSettings.xml";

        private string m_OutputDir;
        private LogManager m_Logger;

        public DcomManager(LogManager log, string outputDir)
        {
            m_Logger = log;
            m_OutputDir = outputDir;
        }

        public void AddDcomNodeInXml(XmlWriter writer)
        {
            writer.WriteStartElement("DCOM");
            XmlDocument settings = Helper.GetEmbeddedXmlDoc(SETTINGS_RESOURCE);
            foreach (XmlElement key in settings.DocumentElement.SelectNodes("Key"))
            {
                string keyPath = key.GetAttribute("Path");
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (regKey == null)
                    {
                        m_Logger.Warning("Unable to find HKLM\\" + keyPath);
                    }
                    foreach (XmlElement value in key.SelectNodes("Value"))
                    {
                        string name = value.GetAttribute("Name");
                        object data = (regKey != null) ? regKey.GetValue(name) : null;
                        string text = String.Empty;
                        if (data is byte[])
                        {
                            text = new RawSecurityDescriptor((byte[])data, 0).GetSddlForm(AccessControlSections.All);
                        }
                        else if (data != null)
                        {
                            text = data.ToString();
                        }
                        m_Logger.Info(String.Format("DCOM {0}: {1}", name, text));
                        writer.WriteStartElement(name);
                        writer.WriteString(text);
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
            writer.Flush();
        }
    }
}
