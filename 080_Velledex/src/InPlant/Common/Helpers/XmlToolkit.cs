using System.IO;
using System.Xml.Serialization;

namespace Velledex.InPlant.Common.Helpers
{
    public static class XmlToolkit
    {
        /// <summary>
        /// Serializes by runtime type, so a derived instance writes its own members; null input
        /// throws at GetType. StringWriter is UTF-16, so the declaration says utf-16.
        /// </summary>
        public static string ConvertObjectToXml<T>(this T objectToSerialize)
        {
            XmlSerializer xsSubmit = new XmlSerializer(objectToSerialize.GetType());
            var xml = string.Empty;

            using (var sww = new StringWriter())
            {
                xsSubmit.Serialize(sww, objectToSerialize);
                xml = sww.ToString();
            }

            return xml;
        }

        /// <summary>
        /// Uses typeof(T), so the root element must match T.
        /// </summary>
        public static T ConvertXmlToObject<T>(this string xmlToDeserialize)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            T result;

            using (TextReader reader = new StringReader(xmlToDeserialize))
            {
                result = (T)xmlSerializer.Deserialize(reader);
            }

            return result;
        }

        /// <summary>
        /// Replaces any existing file and writes UTF-8.
        /// </summary>
        public static void ConvertObjectToXmlAndSaveToFile<T>(this T objectToSerialize, string filename)
        {
            XmlSerializer xsSubmit = new XmlSerializer(objectToSerialize.GetType());

            using (StreamWriter sww = new StreamWriter(filename))
            {
                xsSubmit.Serialize(sww, objectToSerialize);
            }
        }

        /// <summary>
        /// The argument is a file path, opened with FileMode.Open, so the file must already exist.
        /// </summary>
        public static T CmsConvertXmlToObject<T>(string xmlToDeserialize)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            var read = new FileStream(xmlToDeserialize, FileMode.Open);
            var result = (T)xmlSerializer.Deserialize(read);
            read.Close();
            return result;
        }

        /// <summary>
        /// Serializes as T, so a derived runtime type must be known to T's serializer or Serialize
        /// throws.
        /// </summary>
        public static void CmsConvertObjectToXml<T>(this T objectToSerialize, string fileName)
        {
            XmlSerializer objSerializer = new XmlSerializer(objectToSerialize.GetType());
            XmlSerializer xsSubmit = new XmlSerializer(typeof(T));
            StreamWriter sww = new StreamWriter(fileName);
            xsSubmit.Serialize(sww, objectToSerialize);
            sww.Close();
        }
    }
}
