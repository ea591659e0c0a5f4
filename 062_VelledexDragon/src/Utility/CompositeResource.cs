/*
 * Ties the lifetime of a wrapper to one resource it owns: disposing the wrapper disposes the owned
 * resource, and when the owned resource is disposed elsewhere, the handler subscribed in the
 * constructor disposes the wrapper.
 */
using System;
using System.Diagnostics;

namespace Velledex.Dragon.Utility
{
    public class CompositeResource : DisposableResourceBase
    {
        private readonly IDisposableResource _ownedResource;

        protected CompositeResource(IDisposableResource ownedResource)
        {
            System.Diagnostics.Debug.Assert(ownedResource != null, "Null can't be the owned resource.");
            if (ownedResource == null)
            {
                throw new ArgumentNullException("ownedResource");
            }

            _ownedResource = ownedResource;
            _ownedResource.SubscribeToDisposed(OwnedResourceDisposed);
        }

        protected override void HandleDisposing()
        {
            // Unhooked first so that the owned resource's own disposal does not call back into
            // OwnedResourceDisposed and dispose this object again while it is being disposed.
            _ownedResource.Disposed -= OwnedResourceDisposed;
            _ownedResource.Dispose();
        }

        private void OwnedResourceDisposed(Object sender, EventArgs e)
        {
            Sync.EnsureInitialized();
            Dispose();
        }
    }
}
