/*
 * Wraps the Win32 event, wait and handle functions so the same calls work on Windows CE and on
 * desktop Windows. Every public method checks Environment.OSVersion.Platform on each call and
 * forwards to the coredll.dll import on WinCE or the kernel32.dll import otherwise; on CE, setting
 * and resetting go through EventModify. Opening an existing event as a managed WaitHandle needs a
 * method that the Compact Framework lacks, so on desktop only the static constructor looks it up
 * by reflection. Wait results follow the Win32 convention, where zero means the object was
 * signaled.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    /// <summary>
    /// Provides convenient way of accessing native functions
    /// Encapsulates the variety of platforms we are dealing with
    /// </summary>
    internal static class Native
    {
        #region desktop
        /// <summary>
        /// Both RegisterWaitForSingleObject imports share one signature, so the public wrapper can
        /// call either with the same arguments.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RegisterWaitForSingleObject", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool RegisterWaitForSingleObjectDesktop(out IntPtr phNewWaitObject,
                                                                      IntPtr hObject,
                                                                      WaitOrTimerCallback callback,
                                                                      IntPtr context,
                                                                      uint dwMilliseconds,
                                                                      uint dwFlags);

        [DllImport("coredll.dll", EntryPoint = "RegisterWaitForSingleObject", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool RegisterWaitForSingleObjectCe(out IntPtr phNewWaitObject,
                                                                 IntPtr hObject,
                                                                 WaitOrTimerCallback callback,
                                                                 IntPtr context,
                                                                 uint dwMilliseconds,
                                                                 uint dwFlags);

        /// <summary>
        /// These values are passed unchanged to the CE EventModify call, so they must keep these
        /// numbers.
        /// </summary>
        internal enum EventModificationType
        {
            None = 0,
            Pulse = 1,
            Reset = 2,
            Set = 3
        }

        /// <summary>
        /// Used only on WinCE, where it stands in for SetEvent and ResetEvent.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "EventModify", SetLastError = true)]
        private static extern bool EventModify(IntPtr hEvent, EventModificationType ef);

        [DllImport("kernel32.dll", EntryPoint = "SetEvent", SetLastError = true)]
        private static extern bool SetEventDesktop(IntPtr hEvent);

        [DllImport("kernel32.dll", EntryPoint = "ResetEvent", SetLastError = true)]
        private static extern bool ResetEventDesktop(IntPtr hEvent);

        [DllImport("coredll.dll", EntryPoint = "CreateEvent", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateEventCe(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "CreateEvent", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateEventDesktop(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("coredll.dll", EntryPoint = "OpenEvent", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenEventCe(int dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "OpenEvent", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenEventDesktop(int dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandleCe(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandleDesktop(IntPtr hObject);

        [DllImport("coredll.dll", EntryPoint = "WaitForSingleObject", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WaitForSingleObjectCe(IntPtr hHandle, int dwMilliseconds);

        [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WaitForSingleObjectDesktop(IntPtr hHandle, int dwMilliseconds);

        /// <summary>
        /// Stays null on WinCE, where OpenEvent never reads it because it branches on the same
        /// platform test.
        /// </summary>
        private static readonly MethodInfo OpenExistingMeth;

        static Native()
        {
            // On CE the OpenNETCF path is used instead, so no lookup is needed.
            if (Environment.OSVersion.Platform == PlatformID.WinCE) return;

            // .NETCF doesn't have such a method. So it is implemented through Reflection
            var waitHandleType = Type.GetType("System.Threading.EventWaitHandle");
            // An exception here makes the type initializer fail, so every later access to Native
            // in the process throws a TypeInitializationException.
            if (waitHandleType == null) throw new InvalidOperationException("Failed to initialize: type System.Threading.EventWaitHandle is not found");

            // The string overload is chosen explicitly, so the lookup cannot be ambiguous between
            // the overloads of OpenExisting.
            OpenExistingMeth = waitHandleType.GetMethod("OpenExisting", new[] { typeof(string) });
            if (OpenExistingMeth == null) throw new InvalidOperationException("Failed to initialize: the method is not found");
        }

        #endregion
        
        /// <summary>
        /// Opens an event WaitHandle by its name
        /// </summary>
        public static WaitHandle OpenEvent(string name)
        {
            WaitHandle result;
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                result = OpenNETCF.Threading.EventWaitHandle.OpenExisting(name);
            }
            else
            {
                // Reflection wraps any exception thrown by OpenExisting, such as one for a missing
                // event name, in a TargetInvocationException.
                result = (WaitHandle)OpenExistingMeth.Invoke(null, new object[] { name });
            }

            return result;
        }

        /// <summary>
        /// Opens an event
        /// </summary>
        public static IntPtr OpenEventHandle(string name)
        {
            // The same access mask is passed on both platforms; a zero handle means the event
            // could not be opened.
            const int EVENT_ALL_ACCESS = 0x1F0003; // Win32
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return OpenEventCe(EVENT_ALL_ACCESS, false, name);
            }
            else
            {
                return OpenEventDesktop(EVENT_ALL_ACCESS, false, name);
            }
        }

        /// <summary>
        /// Returns the native success flag; a failure does not raise an exception.
        /// </summary>
        public static bool SetEvent(IntPtr hEvent)
        {
            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? EventModify(hEvent, EventModificationType.Set)
                : SetEventDesktop(hEvent);
        }

        public static bool ResetEvent(IntPtr hEvent)
        {
            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? EventModify(hEvent, EventModificationType.Reset)
                : ResetEventDesktop(hEvent);
        }

        /// <summary>
        /// If the named event already exists, the handle refers to that event and Windows ignores
        /// the manual-reset and initial-state arguments, so createdNew tells callers which case
        /// happened.
        /// </summary>
        public static IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName, out bool createdNew)
        {
            const int ERROR_ALREADY_EXISTS = 183;
            var result = Environment.OSVersion.Platform == PlatformID.WinCE
                ? CreateEventCe(lpEventAttributes, bManualReset, bInitialState, lpName)
                : CreateEventDesktop(lpEventAttributes, bManualReset, bInitialState, lpName);
            // The error is read right after the import, which is declared with SetLastError, so no
            // other call overwrites it. Only code 183 yields false, and a zero handle is returned
            // without throwing.
            createdNew = Marshal.GetLastWin32Error() != ERROR_ALREADY_EXISTS;

            return result;
        }

        /// <summary>
        /// Blocks with no timeout and returns the raw wait code, which the caller in PlatformBuffer
        /// ignores.
        /// </summary>
        public static int WaitForSingleObject(IntPtr hObject)
        {
            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? WaitForSingleObjectCe(hObject, Timeout.Infinite)
                : WaitForSingleObjectDesktop(hObject, Timeout.Infinite);
        }

        /// <summary>
        /// Returns true only for a zero result, the signaled case, so a timeout and a failed wait
        /// both give false. With 0 milliseconds this is a poll, and a true result on an auto-reset
        /// event also resets that event.
        /// </summary>
        public static bool WaitForSingleObject(IntPtr hObject, int dwMilliseconds)
        {
            return 0 == (Environment.OSVersion.Platform == PlatformID.WinCE
                ? WaitForSingleObjectCe(hObject, dwMilliseconds)
                : WaitForSingleObjectDesktop(hObject, dwMilliseconds));
        }

        public static bool CloseHandle(IntPtr hObject)
        {
            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? CloseHandleCe(hObject)
                : CloseHandleDesktop(hObject);
        }

        /// <summary>
        /// The callback delegate is handed to native code, so the caller must keep it referenced
        /// for as long as the wait stays registered.
        /// </summary>
        public static bool RegisterWaitForSingleObject(out IntPtr phNewWaitObject,
                                                       IntPtr hObject,
                                                       WaitOrTimerCallback callback,
                                                       IntPtr context,
                                                       uint dwMilliseconds,
                                                       uint dwFlags)
        {
            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? RegisterWaitForSingleObjectCe(out phNewWaitObject, hObject, callback, context, dwMilliseconds, dwFlags)
                : RegisterWaitForSingleObjectDesktop(out phNewWaitObject, hObject, callback, context, dwMilliseconds, dwFlags);
        }
    }
}
