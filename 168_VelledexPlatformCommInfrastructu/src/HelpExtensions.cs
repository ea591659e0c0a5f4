/*
 * Extension helpers that search a platform manager's platforms, where the manager or single
 * platforms may already be disposed. Each helper first copies Platforms into a list and loops over
 * that copy. An ObjectDisposedException while copying yields an empty list or null, and one from a
 * single platform skips only that platform. FindPlatformRelatedWithName builds on FindPlatform and
 * CheckAddress: it tries a name or address match first and falls back to neighbour data only if
 * none is found.
 */
using Velledex.Dragon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public static class HelpExtensions
    {
        public static IEnumerable<string> GetPlatformNames(this IPlatformManager platformManager)
        {
            List<IPlatform> list;
            var result = new List<string>();
            try
            {
                // Enumerating fails on a disposed manager, so nothing can be listed and the empty
                // result is returned.
                list = platformManager.Platforms.ToList();
            }
            catch (ObjectDisposedException)
            {
                return result;
            }

            foreach (var platform in list)
            {
                try
                {
                    // Reading Name on a disposed platform throws; that platform is left out and
                    // the rest are still collected.
                    result.Add(platform.Name);
                }
                catch (ObjectDisposedException) { }
            }

            return result;
        }

        public static IPlatform FindPlatform(this IPlatformManager platformManager, Func<IPlatform, bool> predicate)
        {
            IPlatform result = null;
            List<IPlatform> list;
            try
            {
                list = platformManager.Platforms.ToList();
            }
            catch (ObjectDisposedException)
            {
                return null;
            }

            foreach (var platform in list)
            {
                try
                {
                    // Returns the first match in list order; ObjectDisposedException from the
                    // predicate counts as no match, while any other exception reaches the caller.
                    if (predicate(platform))
                    {
                        result = platform;
                        break;
                    };
                }
                catch (ObjectDisposedException) { }
            }

            return result;
        }

        public static IPlatform FindPlatformRelatedWithName(
            this IPlatformManager platformManager,
            string searchName)
        {
            IPlatform result = platformManager.FindPlatform(p => p.CheckAddress(searchName));

            if (result == null)
            {
                // Fallback: a platform matches if searchName equals, by Cmp, a key of its
                // NeighboursEx or any string in the arrays under those keys.
                result = platformManager.FindPlatform(p =>
                {
                    Dictionary<string, string[]> neighboursEx = p.NeighboursEx;
                    return neighboursEx.Keys.Any(n => n.Cmp(searchName)) ||
                           neighboursEx.Values.Any(sa => sa.Any(a => a.Cmp(searchName)));
                    });
            }

            return result;
        }

        public static bool CheckAddress(this IPlatform platform, string platformAddress)
        {
            bool result;
            try
            {
                // Name is checked first; Addresses are scanned only when it does not match,
                // stopping at the first address for which Cmp is true.
                result = platformAddress.Cmp(platform.Name);
            }
            catch (ObjectDisposedException) { return false; }

            if (!result)
            {
                foreach (var address in platform.Addresses)
                {
                    try
                    {
                        if (address.Cmp(platformAddress))
                        {
                            result = true;
                            break;
                        }
                    }
                    catch (ObjectDisposedException) { }
                }
            }

            return result;
        }
    }
}
