using System.IO;
using System.Collections.Generic;

namespace Velledex.Dragon.Utility.Log
{
    /// <summary>
    /// Queues entries and appends them in batches on the base processor, so callers don't wait for
    /// file I/O. Its worker is a foreground thread: a program that ends keeps running until the
    /// entries it logged last are in the file.
    /// </summary>
    class LogStorageFileAsync : QueueBatchProcessor<LogEntry>, ILogStorageWriter
    {
        /// <summary>
        /// The limit is 2 MiB, which is 2,097,152 bytes.
        /// </summary>
        private const int MaxFileSize = 2 * 1024 * 1024;
        readonly object _lockObject;
        readonly string _fileName;

        internal LogStorageFileAsync(string fileName)
            : base(false)
        {
            _fileName = fileName;
            _lockObject = new object();
        }

        public void Write(LogEntry entry)
        {
            Enqueue(entry);
        }

        /// <summary>
        /// Checks the size before opening, so one batch may push the file past the limit. It is cut
        /// only on the next batch.
        /// </summary>
        protected override void Process(IEnumerable<LogEntry> items)
        {
            lock (_lockObject)
            {
                CheckFileSize();

                try
                {
                    using (StreamWriter stream = File.AppendText(_fileName))
                    {
                        foreach (var item in items)
                        {
                            string text = item.ToString() + System.Environment.NewLine;
                            stream.Write(text);
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Once the file exceeds the limit it is deleted outright, not rotated, and logging starts
        /// again in an empty file. A missing file raises an error from Length, which is ignored.
        /// </summary>
        private void CheckFileSize()
        {
            try
            {
                FileInfo fi = new FileInfo(_fileName);
                if (fi.Length > MaxFileSize)
                {
                    File.Delete(_fileName);
                }
            }
            catch
            { }
        }
    }
}
