/*
 * Carries the update found for a content item, and its new version, to UpdateAvailable handlers.
 * The constructor rejects null for either value, and the private setters keep both fixed after
 * construction, so handlers always receive non-null values.
 */
using System;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    [Serializable]
    public class UpdateAvailableEventArgs : EventArgs
    {
        public ContentUpdate Update { get; private set; }

        public ContentVersion Version { get; private set; }

        public UpdateAvailableEventArgs(ContentUpdate update, ContentVersion version)
        {
            if(update == null)
            {
                throw new ArgumentNullException("update");
            }

            if(version == null)
            {
                throw new ArgumentNullException("version");
            }

            Update = update;
            Version = version;
        }
    }
}
