/*
 * Loads an XML file into memory, checks its layout once, and serves it as sections of keys with
 * string values. The file must have a single root element named "settings", whose child elements
 * are sections and whose grandchild elements are keys holding the values. The base class calls
 * ReadValue and WriteValue. Each write changes the in-memory document, saves it back to the same
 * path, and raises a change notice.
 */
namespace Velledex.Dragon.Utility.Settings
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    #endregion

    /// <summary>
    /// Represents an XML based settings class to read and write settings from XML.
    /// </summary>
    public class XmlSettings : BaseSettings
    {
        #region Constants

        /// <summary>
        /// Defines the root element on the settings file.
        /// </summary>
        private const string RootElementName = "settings";

        #endregion

        #region Fields

        /// <summary>
        /// Contains the settings document.
        /// </summary>
        private readonly XDocument _settingsDocument;

        /// <summary>
        /// Contains the backing path.
        /// </summary>
        private readonly string _path;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSettings"/> class.
        /// </summary>
        /// <param name="path">
        /// The path to the XML settings file.
        /// </param>
        public XmlSettings(string path)
        {
            #region Sanitize

            // A null or empty path is rejected before any file access. A path that names no
            // existing file is rejected too, so that XDocument.Load is only reached for a file
            // that exists.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("The path must not be empty", "path");
            }

            if (!File.Exists(path))
            {
                throw new ArgumentException("The path does not exist", "path");
            }

            #endregion

            // Loading and validating happen before _path is set. A file that breaks the layout
            // rules makes the constructor throw, so no instance is created.
            _settingsDocument = XDocument.Load(path);
            this.Validate();
            _path = path;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets sections of the setting file.
        /// </summary>
        public override string[] GetSections()
        {
            // For example, a file of the form settings, db, host yields the array ["db"]. The
            // document's single root element is the "settings" element checked in Validate.
            return _settingsDocument.Elements().Single().Elements().Select(e => e.Name.LocalName).ToArray();
        }

        /// <summary>
        /// Bulk keys from the specific section.
        /// </summary>
        public override string[] GetKeys(string sectionName)
        {
            #region Sanitize

            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }

            // A missing section throws here, whereas ReadValue returns null for the same case.
            XElement section = _settingsDocument.Elements().Single().Element(sectionName);
            if (section == null)
            {
                throw new ArgumentException(string.Format("The specified section {0} does not exist", sectionName), "sectionName");
            }

            #endregion

            return section.Elements().Select(e => e.Name.LocalName).ToArray();
        }

        #endregion

        /// <summary>
        /// Read setting value from backing file.
        /// </summary>
        protected override string ReadValue(string sectionName, string key)
        {
            // Stays null when either the section or the key is missing, so callers cannot tell a
            // missing key from a missing section.
            string stringValue = null;

            XElement section = _settingsDocument.Root.Element(sectionName);
            if (section != null)
            {
                XElement xmlValue = section.Element(key);
                if (xmlValue != null)
                {
                    stringValue = xmlValue.Value;
                }
            }

            return stringValue;
        }

        /// <summary>
        /// Write setting value to backing file.
        /// </summary>
        protected override void WriteValue(string sectionName, string key, string stringValue)
        {
            XElement root = _settingsDocument.Root;
            XElement section = root.Element(sectionName);
            // Missing sections and keys are created on demand, so writing db/port to a file
            // without them adds both elements.
            if (section == null)
            {
                section = new XElement(sectionName);
                root.Add(section);
            }

            // Because duplicate keys are rejected at load, Element finds the single existing key,
            // and writes never add a second one.
            XElement xmlValue = section.Element(key);
            if (xmlValue == null)
            {
                xmlValue = new XElement(key);
                section.Add(xmlValue);
            }

            xmlValue.Value = stringValue;

            // The whole document is rewritten on every single write. The notice is raised only
            // after the save succeeds.
            _settingsDocument.Save(_path);
            this.NotifySettingChanged(sectionName, key);
        }

        /// <summary>
        /// Validate settings file
        /// </summary>
        private void Validate()
        {
            #region Root

            if (_settingsDocument.Elements().Single().Name.LocalName != RootElementName)
            {
                throw new ArgumentException("The settings file contains an invalid root element");
            }

            #endregion

            #region Sections

            // Sections are grouped by local name, so two sections with the same name count as
            // duplicates.
            var sections = _settingsDocument.Elements().Single().Elements().GroupBy(e => e.Name.LocalName).ToList();
            if (sections.Any(g => g.Count() > 1))
            {
                throw new ArgumentException("The settings file contains duplicate sections");
            }

            #endregion

            #region Keys

            foreach (var section in sections)
            {
                // Each group holds exactly one element at this point, so this checks that key's
                // own section for repeated key names.
                var keys = section.Elements().GroupBy(e => e.Name.LocalName);
                if (keys.Any(g => g.Count() > 1))
                {
                    throw new ArgumentException("The settings file contains duplicate keys in a single section");
                }
            }

            #endregion
        }
    }
}
