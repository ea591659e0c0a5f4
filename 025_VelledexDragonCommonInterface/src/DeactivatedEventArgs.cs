namespace Velledex.Dragon.Common.Interface
{
    using System;

    /// <summary>
    /// Carries only the next application name, which reads null until the raiser assigns it;
    /// handlers must allow for that.
    /// </summary>
    public class DeactivatedEventArgs : EventArgs
    {
        #region Constants and Fields

        /// <summary>
        /// The next applciation name
        /// </summary>
        private string nextApplicationName;

        #endregion

        #region Public Properties

        /// <summary>
        ///   Gets or sets Next Application Name.
        /// </summary>
        public string NextApplicationName
        {
            get
            {
                return this.nextApplicationName;
            }

            set
            {
                this.nextApplicationName = value;
            }
        }

        #endregion
    }
}
