/*
 * Resolves the local machine's fully qualified host name by a DNS lookup of its own host name.
 */
using System.Net;
using System.Security.Principal;

namespace Velledex.InPlant.Common.Helpers
{
    public static class Names
    {
        public static string GetFQDN()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).HostName;
        }
    }
}
