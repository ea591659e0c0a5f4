/*
 * Expands %NAME% environment references in a string: Windows uses the kernel32 call, Unix uses the
 * framework method, and Windows CE or null/empty input returns the input unchanged.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    public static class EnvironmentExtensions
    {
        [DllImport("kernel32.dll", EntryPoint = "ExpandEnvironmentStrings", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int ExpandEnvironmentStrings(string lpSrc, [Out] StringBuilder lpDst, int nSize);

        public static string ExpandEnvironmentVariables(this string value)
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE) return value;
            if (string.IsNullOrEmpty(value)) return value;
            // Off Windows there is no kernel32; the framework expands the same %NAME% form.
            if (Environment.OSVersion.Platform == PlatformID.Unix) return Environment.ExpandEnvironmentVariables(value);
            const int size = 0xff;
            int bytesRequired = size, actualBytes = 0;
            var sb = new StringBuilder(size);
            // The call returns the size it needs, terminator included; e.g. a 300-character result
            // first returns 301 against 255, then fits at capacity 301, and the loop stops.
            while (bytesRequired > actualBytes)
            {
                actualBytes = bytesRequired;
                sb.Capacity = actualBytes;
                sb.Length = 0;
                bytesRequired = ExpandEnvironmentStrings(value, sb, sb.Capacity);
                // Zero signals failure, so the last recorded error is raised.
                if (bytesRequired == 0) Marshal.ThrowExceptionForHR(Marshal.GetLastWin32Error());
            }
            return sb.ToString();
        }
    }

}
