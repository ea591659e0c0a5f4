using System.Xml.Linq;

namespace Velledex.Dragon.Device.pinvoke
{
    /// <summary>
    /// Base of the device data that crosses the native boundary as an XML document of
    /// fixed-length text fields: ToString writes the document, Convert reads one back.
    /// </summary>
    public abstract class XmlPInvoke
    {
        protected static readonly XDeclaration Declaration = new XDeclaration("1.0", "utf-8", null);

        /// <summary>
        /// Names carry no XML namespace, as the native side writes them.
        /// </summary>
        protected static XName CreateXName(string name)
        {
            return XName.Get(name);
        }

        /// <summary>
        /// An element whose text is the value padded with spaces to the field's length, so the
        /// native side finds every field at its full size; a longer value is cut to it.
        /// </summary>
        protected static XElement CreateElement(string name, string value, int length)
        {
            string text = value ?? string.Empty;
            text = (text.Length > length) ? text.Substring(0, length) : text.PadRight(length);
            return new XElement(CreateXName(name), text);
        }

        public abstract void Convert(string xmlDoc);
    }
}
