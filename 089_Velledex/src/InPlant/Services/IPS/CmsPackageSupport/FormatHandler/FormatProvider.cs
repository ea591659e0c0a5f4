/*
 * Chooses a handler by peeking at the manifest's root element: an xsi:type attribute there selects
 * the multi-content handler, and its absence selects the cipkg handler.
 */
using System.Xml;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.FormatHandler
{
    public static class FormatProvider
    {
        public static IFormatHandler DeterminePackageType(string absoluteFileName, string directoryName, string packagefileName)
        {
            string attribute = null;
            using (var reader = XmlReader.Create(absoluteFileName))
            {
                if (reader.MoveToContent() == XmlNodeType.Element)
                {
                    // The attribute is matched by its literal qualified name, so only the xsi
                    // prefix is recognized.
                    attribute = reader.GetAttribute("xsi:type");
                }
            }
            if (attribute == null)
            {
                return new CipkgHandler(packagefileName, directoryName);
            }
            return new MultiContentHandler(packagefileName, directoryName);
        }
    }
}
