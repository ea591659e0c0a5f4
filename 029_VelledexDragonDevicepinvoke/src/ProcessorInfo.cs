/*
 * Turns processor details (clock, name and vendor) into an XML string and reads them back from
 * one. ToString builds the document with the base class's Declaration, CreateXName and
 * CreateElement helpers, handing each value its length constant. Convert reads the same child
 * elements back and sets only those it finds. The string constructor calls Convert right away.
 */
#region

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace Velledex.Dragon.Device.pinvoke
{
    public class ProcessorInfo : XmlPInvoke, Interface.IProcessorInfo
    {
        #region constants

        /// <summary>
        /// Each length is passed to CreateElement along with the value of the matching element.
        /// </summary>
        private const int ClockLength = 12;
        private const int NameLength = 40;
        private const int VendorLength = 100;

        private const string RootElement = "ProcessorInfo";
        private const string ClockElement = "Clock";
        private const string NameElement = "Name";
        private const string VendorElement = "Vendor";

        #endregion

        #region fields

        private uint clock;
        private string name;
        private string vendor;

        #endregion

        #region properties

        public uint Clock
        {
            get { return clock; }
            private set { clock = value; }
        }

        public string Name
        {
            get { return name; }

            private set { name = value; }
        }

        public string Vendor
        {
            get { return vendor; }

            private set { vendor = value; }
        }

        #endregion

        #region constructors

        public ProcessorInfo()
        {
        }

        public ProcessorInfo(string xmlDoc)
        {
            Convert(xmlDoc);
        }

        #endregion

        #region methods

        public override string ToString()
        {
            var xDoc = new XDocument(
                Declaration,
                new XElement(
                    CreateXName(RootElement),
                    CreateElement(ClockElement, Clock.ToString(CultureInfo.InvariantCulture), ClockLength),
                    CreateElement(NameElement, Name, NameLength),
                    CreateElement(VendorElement, Vendor, VendorLength))
                );

            // DisableFormatting returns the XML without indentation or line breaks.
            return xDoc.ToString(SaveOptions.DisableFormatting);
        }

        public sealed override void Convert(string xmlDoc)
        {
            // Null or empty input leaves every property at its current value.
            if (string.IsNullOrEmpty(xmlDoc))
                return;

            var xmlReader = new XmlTextReader(new StringReader(xmlDoc));
            // A null resolver stops the reader from resolving external resources such as DTDs.
            xmlReader.XmlResolver = null;
            var xE = XElement.Load(xmlReader);
            if (!xE.HasElements)
                return;

            // The string converts to an XName with no namespace, so only unqualified elements
            // match, and the first match wins.
            var childElement = xE.Elements().Where(el => el.Name == ClockElement).FirstOrDefault();
            if (childElement != null)
                Clock = uint.Parse(childElement.Value);

            childElement = xE.Elements().Where(el => el.Name == NameElement).FirstOrDefault();
            // TrimEnd drops trailing whitespace, so "abc  " becomes "abc".
            if (childElement != null)
                Name = childElement.Value.TrimEnd();

            childElement = xE.Elements().Where(el => el.Name == VendorElement).FirstOrDefault();
            if (childElement != null)
                Vendor = childElement.Value.TrimEnd();
        }

        #endregion
    }
}
