using System.IO;
using System.Text;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// The whole-file reads and writes that the device framework lacks, called on the file's path.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Creates the file, or overwrites it, with the bytes.
        /// </summary>
        public static void WriteAllBytes(this string path, byte[] bytes)
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Creates the file, or overwrites it, with the text in UTF-8.
        /// </summary>
        public static void WriteAllText(this string path, string text)
        {
            using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        /// <summary>
        /// Adds the text at the end of the file in UTF-8, creating the file if it is missing.
        /// </summary>
        public static void AppendAllText(this string path, string text)
        {
            using (var writer = new StreamWriter(path, true, new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        /// <summary>
        /// The whole text of the file, read as UTF-8 unless it starts with another byte order mark.
        /// </summary>
        public static string ReadAllText(this string path)
        {
            using (var reader = new StreamReader(path, Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
