/*
 * Looks up a domain controller for the named domain through DsGetDcName and copies the native
 * result into a managed DOMAIN_CONTROLLER_INFO; when the lookup fails, it logs the result code and
 * returns false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Velledex.Dragon.Logging;
using Velledex.Dragon.Logging.Interfaces;

namespace Velledex.Dragon.Utility.Domain
{
    public static class DomainProvider
    {
        // See here for a c++ example: http://msdn.microsoft.com/en-us/library/windows/desktop/ms682891(v=vs.85).aspx
        public static bool GetDomainControllerInfo(string domain, out DOMAIN_CONTROLLER_INFO dcInfo)
        {
            var status = true;
            dcInfo = new DOMAIN_CONTROLLER_INFO();
            // Declared outside the try so the finally block can free whatever buffer DsGetDcName
            // returned.
            var pDomainEmulatedComputerTime = IntPtr.Zero;

            try
            {
                var result = NativeFunctions.DsGetDcName(null, domain, IntPtr.Zero, null,
                                   0, out pDomainEmulatedComputerTime);

                if (result == DsGetNameResult.NO_ERROR)
                {
                    // The copy is taken before the finally block frees the native buffer.
                    dcInfo = (DOMAIN_CONTROLLER_INFO)Marshal.PtrToStructure(pDomainEmulatedComputerTime, typeof(DOMAIN_CONTROLLER_INFO));
                    //DOMAIN_CONTROLLER_INFO: http://msdn.microsoft.com/en-us/library/windows/desktop/ms675998(v=vs.85).aspx
                }
                else
                {
                    var errorStr = string.Format("DsGetDcName failed: {0}", result);
                    ErrorLogger.Events.Log(ErrorLogger.Events.Source, LogCategory.None, EventCategory.SoftwareCorrectableError, Priority.Low, errorStr, true);
                    // On failure, dcInfo stays the default-constructed struct.
                    status = false;
                }
            }
            finally
            {
                // Always free the memory.
                NativeFunctions.NetApiBufferFree(pDomainEmulatedComputerTime);
            }

            return status;
        }
    }
}
