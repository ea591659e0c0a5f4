/*
 * Replaces a marker request result with the full result read from a response file in the local
 * transfer location, named after the request id. The file is read, closed and then deleted. When
 * no such file exists, the given result comes back unchanged, still carrying its marker tag. The
 * Ex variant first deletes the matching request file, then does the same.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Requests
{
    internal class LargeMessageRequestResultFileBased<TTopicResult>
    {
        public static RequestResult<TTopicResult> GetRequestResultFromFile(RequestResult<TTopicResult> requestResult)
        {
            RequestResult<TTopicResult> realRequestResult = requestResult;

            string directory = Helper.LocalLargeMessageTransfersLocation();
            string responseFile = String.Format("{0}_Response.plcmlmf", requestResult.Id);
            string responsePath = Path.Combine(directory, responseFile);
            if (File.Exists(responsePath))
            {
                using (FileStream responseStream = File.OpenRead(responsePath))
                {
                    realRequestResult = Serializer.Deserialize<RequestResult<TTopicResult>>(responseStream);
                }
                // Delete runs only after the using block has closed the stream. If deserializing
                // throws, this line is skipped and the response file stays on disk.
                File.Delete(responsePath);
            }
            else
            {
                realRequestResult = requestResult;
            }
            return realRequestResult;
        }
        public static RequestResult<TTopicResult> GetRequestResultFromFileEx(RequestResult<TTopicResult> requestResult)
        {
            string directory = Helper.LocalLargeMessageTransfersLocation();
            // Same name pattern as the file that WriteToFile creates for a request, with the
            // request id first.
            string requestFile = String.Format("{0}_Request.plcmlmf", requestResult.Id);
            string requestPath = Path.Combine(directory, requestFile);
            if (File.Exists(requestPath))
            {
                File.Delete(requestPath);
            }
            return GetRequestResultFromFile(requestResult);
        }

    }
}
