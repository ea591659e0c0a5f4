namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    using System;
    using System.IO;

    /// <summary>
    /// File extensions.
    /// </summary>
    public class FileExtensions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileExtensions"/> class.
        /// </summary>
        public FileExtensions()
        {
        }

        /// <summary>
        /// Copies a file over any existing destination; a failure is logged when a logger is given,
        /// and not thrown.
        /// </summary>
        public static void FileSafeCopy(string sourceFileName, string destinationFileName, ILogger logger)
        {
            try
            {
                File.Copy(sourceFileName, destinationFileName, true);
            }
            catch (Exception exception)
            {
                if (logger != null)
                {
                    logger.Log(exception);
                }
            }
        }

        /// <summary>
        /// Deletes a file if it exists; failures are ignored.
        /// </summary>
        public static void FileSafeDelete(string fileName)
        {
            try
            {
                if (fileName != null && File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch
            {
                // Ignore file deletion failures.
            }
        }
    }
}
