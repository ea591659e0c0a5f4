/*
 * Wires up the platform communication objects. CreateWithoutContainer creates the file-system and
 * transfer request senders first, then the connected-platforms list, then a CommManager that
 * receives all three plus the logger, and finally a FileManager. The two senders live in a private
 * static holder, so every bootstrapper in the process shares the same pair, and the instance
 * properties stay null until CreateWithoutContainer has run.
 */
using System;
using CMA;
using ConfigurationManagementApp.Interfaces;

using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.LargeDataTransfer;
using Velledex.PlatformComm.Enrollment.Local;
using Velledex.Dragon.Utility.Log;

namespace ConfigurationManagementApp.BaseClasses
{
    public class CmaBootStrapper
    {
        public ICommManager CommManager { get; set; }
        public IFileManager FileManager { get; set; }
        public IConnectedPlatforms ConnectedPlatforms { get; set; }
        public FileSystemRequestSender FileSystemRequestSender { get { return SystemRequestWrapper.FileSystemRequestSender; } }
        public ILargeDataTransfer TransferSystemRequestSender { get { return SystemRequestWrapper.TransferSystemRequestSender; } }

        public void CreateWithoutContainer(string appId, string fileSystemId, string transferSystemId, ILog logger)
        {
            // This must run before the CommManager is built, because the sender properties passed
            // to it read the holder's static fields.
            SystemRequestWrapper.Instantiate(fileSystemId, transferSystemId);

            ConnectedPlatforms = new MmfConnectedPlatforms(appId, true);

            CommManager = new CommManager(ConnectedPlatforms, FileSystemRequestSender, TransferSystemRequestSender, logger);
            FileManager = new FileManager(logger);
        }

        private static class SystemRequestWrapper
        {
            public static FileSystemRequestSender FileSystemRequestSender { get; private set; }
            public static ILargeDataTransfer TransferSystemRequestSender { get; private set; }

            public static void Instantiate(String fileSystemId, String transferSystemId)
            {
                // Each sender is created only on the first call. Later calls keep the existing
                // sender and ignore the ids they are given.
                if (FileSystemRequestSender == null)
                {
                    FileSystemRequestSender = new FileSystemRequestSender(fileSystemId);
                }

                if (TransferSystemRequestSender == null)
                {
                    TransferSystemRequestSender = new TransferRequestSender(transferSystemId);
                }
            }
        }
    }
}
