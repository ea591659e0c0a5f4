/*
 * Event data for a state change. It rejects a null state, and the private setter fixes State once
 * the constructor runs.
 */
using System;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    public class AsyncOperationStateChangedEventArgs : EventArgs
    {
        #region Properties

        public AsyncOperationState State { get; private set; }

        #endregion

        #region Constructors

        public AsyncOperationStateChangedEventArgs(AsyncOperationState state)
        {
            if(state == null)
            {
                throw new ArgumentNullException("state"); 
            }

            this.State = state;
        }

        #endregion
    }
}
