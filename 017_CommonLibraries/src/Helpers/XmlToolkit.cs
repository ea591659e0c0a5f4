using System;
using System.Xml.Serialization;
using System.IO;
 
namespace CommonLibraries.Helpers
{
    public static class XmlToolkit
    {
        /// <summary>
        /// Generic method to take an existing object and return it as an xml formatted string
        /// </summary>
        public static String ConvertObjectToXml<T>(this T objectToSerialize)
        {
            var serializer = new XmlSerializer(objectToSerialize.GetType());

            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, objectToSerialize);
                return stringWriter.ToString();
            }
         }

        /// <summary>
        /// Generic method to take an xml string and return it as an object
        /// </summary>
        public static T ConvertXmlToObject<T>(String xmlToDeserialize)
        {
            var serializer = new XmlSerializer(typeof(T));

            using (TextReader reader = new StringReader(xmlToDeserialize))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Generic method to take an object and save an xml format of it to the specified filepath.
        /// </summary>
        public static void ConvertObjectToXmlAndSaveToFile<T>(this T objectToSerialize, String filename)
        {
            var serializer = new XmlSerializer(objectToSerialize.GetType());
            using (var writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, objectToSerialize);
            }
        }
    }
}
