/*
 * Serializes an object of type T to XML, either into a memory stream returned rewound or into a
 * file that is created or overwritten; given extra types, the serializer comes from
 * DeserializationService's cache, otherwise a plain one is built.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    public static class SerializationService
    {
        public static MemoryStream ConvertObjectToXml<T>(T objectToSerialize, Type[] extraTypes = null)
        {
            XmlSerializer serializer = extraTypes != null
                                           ? DeserializationService.CachedSerializer(typeof(T), extraTypes)
                                           : new XmlSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream();
            // The writer is left undisposed because disposing it would close the memory stream;
            // the caller owns the returned stream.
            StreamWriter writer = new StreamWriter(memoryStream);

            serializer.Serialize(writer, objectToSerialize);
            // Rewinds so readers start at the beginning of the XML.
            memoryStream.Position = 0;

            return memoryStream;
        }

        public static void ConvertObjectToXml<T>(T objectToSerialize, string absoluteFileName, Type[] extraTypes = null)
        {
            XmlSerializer serializer = extraTypes != null
                                           ? DeserializationService.CachedSerializer(typeof(T), extraTypes)
                                           : new XmlSerializer(typeof(T));

            // FileMode.Create replaces any existing file, and both using blocks close the file
            // even when serialization throws.
            using (FileStream fileStream = new FileStream(absoluteFileName, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(fileStream))
            {
                serializer.Serialize(writer, objectToSerialize);
            }
        }
    }
}
