#region

using System.Collections.Generic;

#endregion

namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    ///   Startup Event Arguments
    /// </summary>
    public sealed class StartupEventArgs : System.EventArgs
    {
        #region Constants and Fields

        /// <summary>
        /// Initialize Parameters
        /// </summary>
        private IDictionary<string, string> initParams;

        #endregion

        #region Public Properties

        /// <summary>
        ///   Gets or sets InitParams.
        /// </summary>
        public IDictionary<string, string> InitParams
        {
            // The dictionary is stored as passed, not copied, so later changes by the caller are
            // seen by handlers; null is accepted and returned unchanged.
            get
            {
                return this.initParams;
            }

            set
            {
                this.initParams = value;
            }
        }

        #endregion
    }
}
