namespace Velledex.InPlant.Services.Platform.Upgrade
{
    using System;
    using System.IO;

    /// <summary>
    /// Transfers the registration file to a target platform.
    /// </summary>
    public class TransferService : ITransferService
    {
        private readonly object _syncRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferService"/> class.
        /// </summary>
        public TransferService()
        {
            _syncRoot = new object();
        }

        /// <inheritdoc />
        public string TransferFile(string targetPlatformId, string fileText, string destinationFolder)
        {
            string registrationFilePathFormat = Path.Combine(destinationFolder, "RegistrationFile_{0}_{1}.xml");

            // synchronize since a registration file can be generated from multiple threads at the same time
            lock (_syncRoot)
            {
                string filePath = GetUniqueName(registrationFilePathFormat);
                // The write stays inside the lock together with the existence check, so a second
                // thread cannot pick the same unused name before this file exists. The lock is per
                // instance, so it only orders callers that share this service.
                File.WriteAllText(filePath, fileText);
                return filePath;
            }
        }

        /// <inheritdoc />
        public string TransferFile(string targetPlatformId, string fileText, string destinationFolder, string sourcePlatformId)
        {
            // Same as the three-argument overload except that the file name starts with the source
            // platform id instead of "RegistrationFile".
            string registrationFilePathFormat = Path.Combine(destinationFolder, sourcePlatformId + "_{0}_{1}.xml");

            // synchronize since a registration file can be generated from multiple threads at the same time
            lock (_syncRoot)
            {
                string filePath = GetUniqueName(registrationFilePathFormat);
                File.WriteAllText(filePath, fileText);
                return filePath;
            }
        }

        /// <summary>
        /// Constructs a unique registration file name comparing the format to the list of existing files.
        /// </summary>
        /// <param name="registrationFilePathFormat">The path to the registration file to transfer.</param>
        /// <returns>The target file path.</returns>
        private static string GetUniqueName(string registrationFilePathFormat)
        {
            // The timestamp is taken once and only the counter after it changes, e.g. an existing
            // "..._0.xml" yields "..._1.xml".
            string datetimePart =
                DateTime.Now.ToString(
                    "yyyy-MM-dd_hh-mm-ss-fff");
            string preFilePath;
            int repeatPart = 0;
            do
            {
                preFilePath = string.Format(registrationFilePathFormat, datetimePart, repeatPart++);
            }
            while (File.Exists(preFilePath));
            return preFilePath;
        }
    }
}
