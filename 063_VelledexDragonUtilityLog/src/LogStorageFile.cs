/*
 * Appends each entry synchronously as a UTF-8 line to one file, opening and closing it on every
 * call. The per-instance lock keeps concurrent entries from interleaving, and any I/O failure
 * drops the entry silently.
 */
using System.Text;
using System.IO;

namespace Velledex.Dragon.Utility.Log
{
    class LogStorageFile : ILogStorageWriter
    {
        readonly object _lockObject;
        readonly string _fileName;

        internal LogStorageFile(string fileName)
        {
            _fileName = fileName;
            _lockObject = new object();
        }

        public void Write(LogEntry entry)
        {
            lock (_lockObject)
            {
                try
                {
                    string text = entry.ToString() + System.Environment.NewLine;
                    using (System.IO.FileStream fStream = File.OpenWrite(_fileName))
                    {
                        // OpenWrite does not truncate and starts at offset 0, so moving to the end
                        // turns this into an append.
                        fStream.Position = fStream.Length;
                        byte[] bytes = Encoding.UTF8.GetBytes(text);
                        fStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch
                {
                    
                }
            }
        }
    }
}
