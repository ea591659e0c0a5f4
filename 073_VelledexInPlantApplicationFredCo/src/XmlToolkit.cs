using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    /// <summary>
    /// Defines the <see cref="XmlToolkit" />
    /// </summary>
    public static class XmlToolkit
    {
        /// <summary>
        /// The ConvertObjectToXml
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="objectToSerialize">The objectToSerialize<see cref="T"/></param>
        /// <returns>The <see cref="string"/></returns>
        public static string ConvertObjectToXml<T>(this T objectToSerialize)
        {
            // Uses the runtime type rather than T, so derived objects serialize with all their
            // members. A null argument throws NullReferenceException before serialization.
            XmlSerializer xs = new XmlSerializer(objectToSerialize.GetType());
            using (StringWriter textWriter = new StringWriter())
            {
                xs.Serialize(textWriter, objectToSerialize);
                // StringWriter reports UTF-16, so the XML declaration says encoding="utf-16" even
                // when the text is later written as UTF-8.
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// The ConvertXmlToObject
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="xmlToDeserialize">The xmlToDeserialize<see cref="string"/></param>
        /// <returns>The <see cref="T"/></returns>
        public static T ConvertXmlToObject<T>(string xmlToDeserialize)
        {
            // A new XmlSerializer is built on every call. Malformed XML or a root element that
            // does not match T throws InvalidOperationException.
            XmlSerializer xs = new XmlSerializer(typeof(T));
            using (TextReader textReader = new StringReader(xmlToDeserialize))
            {
                return (T)xs.Deserialize(textReader);
            }
        }

        /// <summary>
        /// The ConvertObjectToXmlAndSaveToFile
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="objectToSerialize">The objectToSerialize<see cref="object"/></param>
        /// <param name="filename">The filename<see cref="string"/></param>
        public static void ConvertObjectToXmlAndSaveToFile<T>(this T objectToSerialize, string filename)
        {
            XmlSerializer xs = new XmlSerializer(objectToSerialize.GetType());
            {
                // StreamWriter overwrites an existing file and writes UTF-8. If serialization
                // fails partway, a truncated file is left behind.
                using (StreamWriter sw = new StreamWriter(filename))
                {
                    xs.Serialize(sw, objectToSerialize);
                }
            }
        }

        /// <summary>
        /// The XmlSerializeToString
        /// </summary>
        /// <param name="objectInstance">The objectInstance<see cref="object"/></param>
        /// <returns>The <see cref="string"/></returns>
        public static string XmlSerializeToString(this object objectInstance)
        {
            // Same output as ConvertObjectToXml but for any object without a generic parameter; a
            // null instance throws.
            var serializer = new XmlSerializer(objectInstance.GetType());
            var sb = new StringBuilder();

            using (TextWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, objectInstance);
            }

            return sb.ToString();
        }
    }
}
