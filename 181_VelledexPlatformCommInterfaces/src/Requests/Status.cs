/*
 * Serializable success flag. The parameterless constructor gives false, the same as Status(false).
 */
using System;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class Status
    {
        #region Properties

        public bool IsSuccessful { get; set; }

        #endregion

        #region Constructors

        public Status(bool isSuccessful)
        {
            IsSuccessful = isSuccessful;
        }
        
        public Status()
        {
        }

        #endregion
    }
}
