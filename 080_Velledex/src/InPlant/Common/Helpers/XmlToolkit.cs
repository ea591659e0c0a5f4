/*
 * Extension and static helpers that turn objects into XML with XmlSerializer and back, through
 * in-memory strings or through files. Serialization uses the object's runtime type except in
 * CmsConvertObjectToXml, which uses T. Deserialization uses T, so the XML root must match the
 * requested type.
 */
using System.IO;
using System.Xml.Serialization;

namespace Velledex.InPlant.Common.Helpers
{
    public static class XmlToolkit
    {
        public static string ConvertObjectToXml<T>(this T objectToSerialize)
        {
            // GetType lets derived instances serialize with their own members, and throws
            // NullReferenceException for a null object.
            XmlSerializer xmlSerializer = new XmlSerializer(objectToSerialize.GetType());
            var xml = string.Empty;

            using (var writer = new StringWriter())
            {
                xmlSerializer.Serialize(writer, objectToSerialize);
                // StringWriter reports UTF-16, so the XML declaration in the returned string names
                // utf-16.
                xml = writer.ToString();
            }

            return xml;
        }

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

        public static void ConvertObjectToXmlAndSaveToFile<T>(this T objectToSerialize, string filename)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(objectToSerialize.GetType());

            // Creates the file, or overwrites an existing one, and writes UTF-8.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                xmlSerializer.Serialize(writer, objectToSerialize);
            }
        }

        public static T CmsConvertXmlToObject<T>(string xmlFilePath)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            // FileMode.Open requires the file to exist, otherwise FileNotFoundException is thrown.
            var read = new FileStream(xmlFilePath, FileMode.Open);
            var result = (T)xmlSerializer.Deserialize(read);
            read.Close();
            return result;
        }

        public static void CmsConvertObjectToXml<T>(this T objectToSerialize, string fileName)
        {
            XmlSerializer objSerializer = new XmlSerializer(objectToSerialize.GetType());
            // Unlike ConvertObjectToXmlAndSaveToFile, this serializes with the static type T
            // rather than the runtime type.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StreamWriter writer = new StreamWriter(fileName);
            xmlSerializer.Serialize(writer, objectToSerialize);
            writer.Close();
        }
    }
}
