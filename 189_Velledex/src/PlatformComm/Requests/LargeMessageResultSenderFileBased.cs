/*
 * Serializes a request result into a file in the local large-message directory. When the result's
 * response platform is not the local one, it sends that file to the remote platform's
 * large-message directory and then deletes the local copy. The caller gets back a status and a
 * header naming the file, source platform and destination directory. The class holds no state, and
 * TTopicResult only types the result being written.
 */
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.LargeDataTransfer;
using System;
using System.IO;

namespace Velledex.PlatformComm.Requests
{
    public class LargeMessageResultSenderFileBased<TTopicResult>
    {
        #region publics
        /// <summary>
        /// returnStatus is never reassigned, so a returned Status is always Success; nothing is
        /// caught here, so exceptions from file or transfer calls reach the caller.
        /// </summary>
        public static TransferResultToFileResult TransferResultToFile(PlatformInfo localPlatformInfo, PlatformInfo remotePlatformInfo, RequestResult<TTopicResult> requestResult)
        {
            int returnStatus = (int)TransferResultToFileStatus.Success;

            var destPlatformId = requestResult.ResponseEndPoint.Platform.Id;
            // Resolved locally from the remote platform's type; it is both the transfer target and
            // the header's DestinationDirectory.
            var remoteDirectory = Helper.LargeMessageTransfersLocation(remotePlatformInfo.PlatformType);     
            var localLargeMessageDirectory = Helper.LargeMessageTransfersLocation(localPlatformInfo.PlatformType);        
            // The directory is created on first use so File.Create below has a place to write.
            if (!Directory.Exists(localLargeMessageDirectory))
            {
                Directory.CreateDirectory(localLargeMessageDirectory);
            }

            // Named by the result Id, for example Id 42 gives "42_Response.plcmlmf".
            string largeMessageFilename = string.Format("{0}_Response.plcmlmf", requestResult.Id);
            var filePath = Path.Combine(localLargeMessageDirectory, largeMessageFilename);
            // Create truncates any older file of the same name before the result is written.
            using (FileStream fileStream = File.Create(filePath))
            {
                // The stream is closed when the using block ends, before the transfer reads the
                // file.
                Serializer.Serialize(requestResult, fileStream);
            }
            // A result for the local platform stays on disk; only results for other platforms are
            // transferred and then deleted.
            if (destPlatformId != PlatformManager.LocalPlatformName)
            {
                // A new GUID gives each call its own sender application id, so concurrent calls do
                // not share an endpoint name.
                EndPoint endPoint = new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId($"LargeMessageResultSenderFileBased_{Guid.NewGuid()}"));
                using (var transferSender = new TransferRequestSender(endPoint))
                {
                    RequestSpecifier<TransferTopicData> requestSpecifier = LargeDataTransferSpecifierBuilder.Build(filePath, PlatformManager.LocalPlatformName, destPlatformId, remoteDirectory);
                    // The callback is empty; completion is taken through EndTransfer, following
                    // the Begin/End pattern, so the file is deleted only after EndTransfer
                    // returns.
                    IAsyncOperation asyncOp = transferSender.BeginTransfer(requestSpecifier, (ar) =>
                        {
                        }, null);
                    transferSender.EndTransfer(asyncOp);
                }
                File.Delete(filePath);
            }

            // The header gives the file name and remote directory rather than the local path,
            // because for remote results the local file is already deleted.
            return new TransferResultToFileResult()
            {
                Status = returnStatus,
                LargeMessageFileHeader = new LargeMessageFileHeader()
                {
                    SourcePlatformId = PlatformManager.LocalPlatformName,
                    SourceApplicationId = "???",
                    DestinationDirectory = remoteDirectory,
                    LargeMessageFilename = largeMessageFilename
                },
            };
        }
        #endregion
    }

    /// <summary>
    /// Return value of TransferResultToFile; Status holds a TransferResultToFileStatus value cast
    /// to int.
    /// </summary>
    public class TransferResultToFileResult
    {
        public int Status
        {
            get; set;
        }
        public LargeMessageFileHeader LargeMessageFileHeader
        {
            get; set;
        }
    }


    /// <summary>
    /// The directory and file name together locate the result file; for remote results the
    /// directory is the remote platform's large-message location.
    /// </summary>
    public class LargeMessageFileHeader
    {
        public string SourcePlatformId
        {
            get; set;
        }
        public string SourceApplicationId
        {
            get; set;
        }
        public string DestinationDirectory
        {
            get; set;
        }
        public string LargeMessageFilename
        {
            get; set;
        }
    }
}
