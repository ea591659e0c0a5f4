/*
 * Declares a single lookup that returns the local platform's identifier as a string.
 */
using System;


namespace Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface
{
    public interface IPlatformResolverServices
    {
        String GetLocalPlatformId();
    }
}
