using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Turns objects into JSON text and back, exceptions included (through ExceptionConverter).
    /// The stream forms leave the stream open.
    /// </summary>
    public static class Serializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new ExceptionConverter() }
        };

        public static string Serialize(object instance)
        {
            return JsonConvert.SerializeObject(instance, Settings);
        }

        public static void Serialize(object instance, Stream stream)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                JsonSerializer.Create(Settings).Serialize(writer, instance);
            }
        }

        public static object Deserialize(string text, Type type)
        {
            return JsonConvert.DeserializeObject(text, type, Settings);
        }

        public static T Deserialize<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        /// <summary>
        /// Reads one JSON value from the stream; bytes after it are ignored.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            using (var jsonReader = new JsonTextReader(reader))
            {
                return JsonSerializer.Create(Settings).Deserialize<T>(jsonReader);
            }
        }
    }
}
