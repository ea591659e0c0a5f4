/*
 * Prepares a request that is too large to send as a message. WriteToFile serializes the request to
 * a file in the local transfer location. When the target platform is not the local one,
 * TransferRequestToFile ships that file to the remote platform's transfer directory and removes
 * the local copy. The returned header names the file and its destination directory. MarkerCopy
 * builds the small marker specifier that is sent over the message channel instead.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.LargeDataTransfer;

namespace Velledex.PlatformComm.Requests
{
    public class LargeMessageRequestSenderFileBased<TTopicData>
    {
        public static TransferRequestToFileResult TransferRequestToFile(PlatformInfo localPlatformInfo, PlatformInfo remotePlatformInfo, RequestSpecifier<TTopicData> requestData, EndPoint responseEndPoint)
        {
            int status = 0;
            // Holds the platform id of the request end point; when it differs from the local
            // platform name, the file is shipped to that platform.
            string applicationName = requestData.RequestEndPoint.Platform.Id;

            // Directory on the receiving side, chosen by the remote platform type. It goes into
            // the header whether or not a transfer happens.
            string destinationDirectory = Helper.LargeMessageTransfersLocation(remotePlatformInfo.PlatformType);

            string sourcefileName = WriteToFile(localPlatformInfo, requestData, responseEndPoint);

            // Only the file name goes into the header; a path ending in 42_Request.plcmlmf yields
            // 42_Request.plcmlmf.
            string largefilename = Path.GetFileName(sourcefileName);
            if (applicationName != PlatformManager.LocalPlatformName)
            {
                // A fresh application id on each call gives the temporary transfer sender its own
                // end point.
                EndPoint localEndPoint = new EndPoint(new PlatformId(PlatformManager.LocalPlatformName),
                    new ApplicationId(String.Format("LargeMessageRequestSenderFileBased_{0}",Guid.NewGuid())));

                using (TransferRequestSender tempRequestSender = new TransferRequestSender(localEndPoint))
                {

                    RequestSpecifier<TransferTopicData> tdRequest = LargeDataTransferSpecifierBuilder.Build(sourcefileName, PlatformManager.LocalPlatformName, applicationName, destinationDirectory);

                    // Completion is collected by calling EndTransfer directly below, so the
                    // callback does nothing.
                    IAsyncOperation transferResult = tempRequestSender.BeginTransfer(tdRequest, ar => { }, null);

                    tempRequestSender.EndTransfer(transferResult);
                }
                // Reached only after EndTransfer returns and the temporary sender is disposed. If
                // the transfer throws, the local file stays.
                File.Delete(sourcefileName);
            }

            return new TransferRequestToFileResult { Status = status, 
                                                     LargeMessageFileHeader = new LargeMessageFileHeader {SourcePlatformId = PlatformManager.LocalPlatformName,
                                                                                                               SourceApplicationId = "???",
                                                                                                               DestinationDirectory = destinationDirectory,
                                                                                                               LargeMessageFilename = largefilename}
                                                   };
        }

        public static string  WriteToFile(PlatformInfo localPlatformInfo, RequestSpecifier<TTopicData> requestData, EndPoint responseEndPoint)
        {
            // Filling a missing response end point changes the caller's own specifier. The marker
            // sent later copies ResponseEndPoint, so it carries this value too.
            if (requestData.ResponseEndPoint == null)
            {
                requestData.ResponseEndPoint = responseEndPoint;
            }
            string directory = Helper.LargeMessageTransfersLocation(localPlatformInfo.PlatformType);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // Named after the request id, so the request file and the later response file share
            // the same id prefix.
            string filename = String.Format("{0}_Request.plcmlmf", requestData.Id);
            string path = Path.Combine(directory, filename);
            // Create truncates any older file of the same name before the request is written.
            using (FileStream stream = File.Create(path))
            {
                Serializer.Serialize(requestData, stream);
            }
            return path;
        }

        /// <summary>
        /// The marker sent in place of a request that travels as a file: a copy of the specifier
        /// with the FILEBASED_MESSAGE tag and the given empty data, so the caller's topic and data
        /// stay as they were.
        /// </summary>
        public static RequestSpecifier<TTopicData> MarkerCopy(RequestSpecifier<TTopicData> requestData, TTopicData emptyData)
        {
            // Keeping the Id lets the response to the marker be matched to the saved specifier and
            // to the response file named after that id.
            return new RequestSpecifier<TTopicData>(new Topic<string>("FILEBASED_MESSAGE"), new TopicData<TTopicData>(emptyData),
                requestData.RequestEndPoint, requestData.UserContext, requestData.ConnectionType, requestData.DeliveryTimeout,
                requestData.DeliveryType, requestData.VerificationType) { Id = requestData.Id, ResponseEndPoint = requestData.ResponseEndPoint };
        }
    }
}
