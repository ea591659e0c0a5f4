/*
 * Writes text to a uniquely named XML file in a working folder and sends it to a target platform
 * through ILargeDataTransfer. It deletes the local copy once the transfer succeeds and returns the
 * file's path in the destination folder. The two TransferFile overloads differ only in naming. One
 * uses RegistrationFile_ plus a second-resolution local time and a counter. The other uses the
 * source platform id plus a millisecond time derived from tick counts and a counter. Choosing the
 * name and writing the file happen under one lock.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class TransferService : ITransferService
    {
        private readonly ILargeDataTransfer _largeDataTransfer;
        private readonly string _registrationFilePathFormat;
        private readonly string _idregistrationFilePathFormat;
        private readonly object _syncRoot;
        /// <summary>
        /// Both are guarded by _syncRoot: the last second-resolution suffix used and the next
        /// counter to try for it.
        /// </summary>
        private string _lastSuffix;
        private int _lastCounter;
        /// <summary>
        /// _startTime is static and fixed when the type is first used, while _startTick is taken
        /// per instance. GetUniqueName(string) adds the milliseconds elapsed since this instance
        /// was built to that time.
        /// </summary>
        private readonly int _startTick = Environment.TickCount;
        private static DateTime _startTime = DateTime.Now;

        public TransferService(ILargeDataTransfer largeDataTransfer, string workingFolder)
        {
            if (largeDataTransfer == null)
            {
                throw new ArgumentNullException("largeDataTransfer");
            }
            _syncRoot = new object();
            _largeDataTransfer = largeDataTransfer;
            // {0} is the time suffix and {1} the counter. The second format puts the source
            // platform id {2} first, e.g. ABC_<time>_0.xml. A null workingFolder makes
            // Path.Combine throw ArgumentNullException.
            _registrationFilePathFormat = Path.Combine(workingFolder, "RegistrationFile_{0}_{1}.xml");
            _idregistrationFilePathFormat = Path.Combine(workingFolder, "{2}_{0}_{1}.xml");
        }

        public string TransferFile(string targetPlatformId, string fileText, string destinationFolder)
        {
            var pathOfFileToTransfer = WriteFile(fileText);
            var requestSpecifier = LargeDataTransferSpecifierBuilder.Build(pathOfFileToTransfer, null, targetPlatformId,
                destinationFolder);

            var asyncOperation = _largeDataTransfer.BeginTransfer(requestSpecifier, null, null);
            // EndTransfer is called straight after BeginTransfer, with no callback, so the result
            // is read on the calling thread before this method returns.
            var resultObject = _largeDataTransfer.EndTransfer(asyncOperation);
            // On failure the transfer's own exception is rethrown when it has one, and the local
            // file is kept. The file is deleted only after a successful transfer.
            if (!resultObject.Status.IsSuccessful)
            {
                if (resultObject.Exception != null)
                {
                    throw resultObject.Exception;
                }
                throw new InvalidOperationException("Error of Registration file transfering");
            }
            File.Delete(pathOfFileToTransfer);
            // The returned path is built locally from the destination folder and the local file
            // name; the transfer result does not supply it.
            return Path.Combine(destinationFolder, Path.GetFileName(pathOfFileToTransfer));
        }

        public string TransferFile(string targetPlatformId, string fileText, string destinationFolder,
            string sourcePlatformId)
        {
            var pathOfFileToTransfer = WriteFile(fileText, sourcePlatformId);
            var requestSpecifier = LargeDataTransferSpecifierBuilder.Build(pathOfFileToTransfer, null, targetPlatformId,
                destinationFolder);

            var asyncOperation = _largeDataTransfer.BeginTransfer(requestSpecifier, null, null);
            var resultObject = _largeDataTransfer.EndTransfer(asyncOperation);
            if (!resultObject.Status.IsSuccessful)
            {
                if (resultObject.Exception != null)
                {
                    throw resultObject.Exception;
                }
                throw new InvalidOperationException("Error of Registration file transfering");
            }
            File.Delete(pathOfFileToTransfer);
            return Path.Combine(destinationFolder, Path.GetFileName(pathOfFileToTransfer));
        }

        public string WriteFile(string text)
        {
            // Choosing the name and writing the file share one lock, so two callers on this
            // instance cannot both take the same free name.
            lock (_syncRoot)
            {
                var fileName = GetUniqueName();
                fileName.WriteAllText(text);
                return fileName;
            }
        }


        public string WriteFile(string text, string sourcePlatformId)
        {
            lock (_syncRoot)
            {
                var fileName = GetUniqueName(sourcePlatformId);
                fileName.WriteAllText(text);
                return fileName;
            }
        }

        private string GetUniqueName()
        {
            // "HH" is the 24-hour clock, so 02:00 and 14:00 give different suffixes.
            var suffix = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            string result;
            int counter = suffix == _lastSuffix ? _lastCounter : 0;
            // Counter starts at 0 for a new suffix, or after the last one used for the same
            // suffix, and rises until a free name is found, e.g.
            // RegistrationFile_2020-06-25_02-10-05_0.xml, then _1.
            do
            {
                result = string.Format(_registrationFilePathFormat, suffix, counter++);
            } while (File.Exists(result));

            // The stored counter is one past the name returned. A second call within the same
            // second therefore resumes at _1 instead of probing _0 again.
            _lastSuffix = suffix;
            _lastCounter = counter;
            return result;
        }


        private string GetUniqueName(string sourcePlatformId)
        {
            var timeElapse = _startTime.AddMilliseconds((Environment.TickCount) - _startTick);
            var suffix = timeElapse.ToString("yyyy-MM-dd_HH-mm-ss-fff");
            string result;
            // Here the counter restarts at 0 on every call, and only File.Exists keeps an existing
            // name from being reused.
            int counter = 0;
            do
            {
                result = string.Format(_idregistrationFilePathFormat, suffix, counter++, sourcePlatformId);
            } while (File.Exists(result));

            return result;
        }
    }
}
