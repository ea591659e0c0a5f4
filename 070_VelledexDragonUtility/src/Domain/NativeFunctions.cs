using System;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility.Domain
{
    /// <summary>
    /// Results of DsGetDcName (Win32 error codes).
    /// </summary>
    public enum DsGetNameResult
    {
        NO_ERROR = 0,
        ERROR_NOT_ENOUGH_MEMORY = 8,
        ERROR_INVALID_FLAGS = 1004,
        ERROR_INVALID_DOMAINNAME = 1212,
        ERROR_NO_SUCH_DOMAIN = 1355
    }

    /// <summary>
    /// The DOMAIN_CONTROLLER_INFO structure that DsGetDcName returns.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DOMAIN_CONTROLLER_INFO
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DomainControllerName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DomainControllerAddress;
        public uint DomainControllerAddressType;
        public Guid DomainGuid;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DomainName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DnsForestName;
        public uint Flags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DcSiteName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string ClientSiteName;
    }

    internal static class NativeFunctions
    {
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DsGetNameResult DsGetDcName(string computerName, string domainName, IntPtr domainGuid,
            string siteName, int flags, out IntPtr domainControllerInfo);

        [DllImport("Netapi32.dll", SetLastError = true)]
        internal static extern int NetApiBufferFree(IntPtr buffer);
    }
}
