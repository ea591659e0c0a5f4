/*
 * Deserializes an XML file into an object of type T. Serializers built with extra types are cached
 * for the whole process, keyed by the type and extra type names. Without extra types, a new
 * serializer is built on each call.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    public static class DeserializationService
    {
        private static readonly ConcurrentDictionary<string, XmlSerializer> Serializers =
            new ConcurrentDictionary<string, XmlSerializer>();

        /// <summary>
        /// For type T with extras [A, null], the key is T's assembly-qualified name, then "|" and
        /// A's name, then "|" alone. A null extra still takes its place in the key.
        /// </summary>
        private static string SerializerKey(Type type, Type[] extraTypes)
        {
            var key = type.AssemblyQualifiedName;
            foreach (var extra in extraTypes)
            {
                key += "|" + (extra != null ? extra.AssemblyQualifiedName : string.Empty);
            }
            return key;
        }

        internal static XmlSerializer CachedSerializer(Type type, Type[] extraTypes)
        {
            return Serializers.GetOrAdd(SerializerKey(type, extraTypes), _ => new XmlSerializer(type, extraTypes));
        }

        public static T ConvertXmlToObject<T>(string absoluteFilePath, Type[] extraTypes = null)
        {
            var serializer = extraTypes != null
                ? CachedSerializer(typeof(T), extraTypes)
                : new XmlSerializer(typeof(T));

            using (var stream = File.OpenRead(absoluteFilePath))
            {
                // A null XmlResolver keeps the reader from resolving external resources such as
                // DTDs.
                var settings = new XmlReaderSettings { XmlResolver = null };
                using (var reader = XmlReader.Create(stream, settings))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
        }
    }
}
