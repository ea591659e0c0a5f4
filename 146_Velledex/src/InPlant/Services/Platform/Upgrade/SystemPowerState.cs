using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Restarts the platform: a soft reset on the device, a restart through the shutdown command on
    /// the PC.
    /// </summary>
    internal static class SystemPowerState
    {
        private const int PowerStateReset = 0x00800000;

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int SetSystemPowerState(string powerState, int flags, int options);

        public static void SoftReset()
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                SetSystemPowerState(null, PowerStateReset, 0);
            }
            else
            {
                Process.Start("shutdown", "/r /t 0");
            }
        }
    }
}
