/*
 * Event data for IApplicationLifecycle.Launching, holding an IDragonApplication reference that
 * handlers shaped like IDragonApplication.ApplicationLaunching read.
 */
#region

using System;

#endregion

namespace Velledex.Dragon.Common.Interface
{
    public class LaunchingEventArgs : EventArgs
    {
        /// <summary>
        /// The application
        /// </summary>
        private IDragonApplication application;

        /// <summary>
        /// Gets or sets Application.
        /// </summary>
        public IDragonApplication Application
        {
            // Returns null until a caller assigns Application.
            get
            {
                return this.application;
            }

            set
            {
                this.application = value;
            }
        }
    }
}
