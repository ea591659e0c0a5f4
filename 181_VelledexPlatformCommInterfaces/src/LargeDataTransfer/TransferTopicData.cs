/*
 * Serializable TRANSFER payload: the file to copy, the optional target directory and the source
 * and destination endpoints. Both validating constructors reject a null fileName, source or
 * destination, checked in that order. An empty fileName passes. The three-argument constructor
 * leaves DestinationDirectory null. The parameterless one leaves every property null and skips all
 * checks.
 */
using System;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]
    public class TransferTopicData
    {
        #region Constructors

        public TransferTopicData(string fileName, EndPoint source, EndPoint destination)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            FileName = fileName;
            Source = source;
            Destination = destination;
        }

        public TransferTopicData(string fileName, string destinationDirectory, EndPoint source, EndPoint destination)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            FileName = fileName;
            // Null is accepted here; LargeDataTransferSpecifierBuilder passes null by default.
            DestinationDirectory = destinationDirectory;
            Source = source;
            Destination = destination;
        }

        public TransferTopicData()
        {
        }

        #endregion

        #region Properties

        public string FileName { get; set; }
        public string DestinationDirectory { get; set; }
        public EndPoint Source { get; set; }
        public EndPoint Destination { get; set; }

        #endregion
    }
}
