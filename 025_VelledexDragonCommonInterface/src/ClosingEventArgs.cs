#region

using System;

#endregion

namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    /// Indicates that the application is closing.
    /// </summary>
    public class ClosingEventArgs : EventArgs
    {
        /// <summary>
        /// The next applciation name
        /// </summary>
        private string nextApplicationName;

        /// <summary>
        /// Gets or sets Next Application Name.
        /// </summary>
        public string NextApplicationName
        {
            // Reads null until the raiser assigns it, so handlers must allow for no next
            // application name.
            get
            {
                return this.nextApplicationName;
            }

            set
            {
                this.nextApplicationName = value;
            }
        }
    }
}
