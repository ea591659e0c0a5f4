/*
 * Serializable STATUS reply holding one entry per transfer. The array constructor rejects null but
 * accepts an empty array. The parameterless constructor leaves Transferrings null, so readers must
 * handle both null and empty.
 */
using System;

namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]
    public class StatusTopicResult
    {
        #region Constructors

        public StatusTopicResult(Transferring[] transferrings)
        {
            if (transferrings == null)
            {
                throw new ArgumentNullException("transferrings");
            }

            Transferrings = transferrings;
        }

        public StatusTopicResult()
        {
        }

        #endregion

        #region Properties

        public Transferring[] Transferrings { get; set; }

        #endregion
    }
}
