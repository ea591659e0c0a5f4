/*
 * Serializable progress entry for one transfer as the status receiver reports it. The validating
 * constructor requires non-null fileName and sourcePlatfromId. Percentage defaults to 0 and is not
 * range-checked, so new Transferring("a.bin", "P1", TransferringState.InProgress) reports 0 and a
 * value like 150 is stored unchanged.
 */
using System;

namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]
    public class Transferring
    {
        #region Constructors

        public Transferring(string fileName, string sourcePlatfromId, TransferringState state, double percentage = 0)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (sourcePlatfromId == null)
            {
                throw new ArgumentNullException("sourcePlatfromId");
            }

            FileName = fileName;
            SourcePlatfromId = sourcePlatfromId;
            State = state;
            Percentage = percentage;
        }

        public Transferring()
        {
        }

        #endregion

        #region Properties

        public string FileName { get; set; }
        public string SourcePlatfromId { get; set; }
        public TransferringState State { get; set; }
        public double Percentage { get; set; }

        #endregion
    }
}
