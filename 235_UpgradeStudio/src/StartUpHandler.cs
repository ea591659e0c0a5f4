/*
 * Makes sure only one copy of the application runs in the current session, using a named mutex
 * built from the assembly's GUID attribute. LaunchApplication either points the application at the
 * splash window or, when another copy already holds the mutex, brings that copy's window forward
 * and shuts this one down. The mutex lives in a static field between LaunchApplication and
 * ReleaseApplication, so ReleaseApplication is meant to run after LaunchApplication. Initialize
 * separately creates the repository folders.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.IO;
using DataAccessInterface = Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using PlatformServiceManager = Velledex.InPlant.Services.Platform.PlatformServiceManager;
using UpgradeStudio.Model;

namespace UpgradeStudio
{
    internal class StartUpHandler
    {
        #region Private Fields
        /// <summary>
        /// Static so the mutex handle stays referenced for the whole process; set by
        /// CheckForDuplicateInstance.
        /// </summary>
        private static Mutex _mutex = null;
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Has no catch, so a folder that cannot be created raises an exception to the caller.
        /// </summary>
        public static void Initialize()
        {
            CreateDirectories();   
        }

        public static void LaunchApplication()
        {
            bool isMultipleInstances = false;
            try
            {
                isMultipleInstances = CheckForDuplicateInstance();
                if (isMultipleInstances)
                {
                    // The running copy's window is brought forward before this copy exits.
                    SetWindowFocus();
                    Application.Current.Shutdown();
                }
                else
                {
                    // we are good to launch
                    Application.Current.StartupUri = new Uri("SplashWindow.xaml", UriKind.RelativeOrAbsolute);
                }
            }
            catch
            {
                // Any failure during the check, such as a missing GuidAttribute, ends start-up
                // instead of opening a window.
                Application.Current.Shutdown();
            }
        }

        public static void ReleaseApplication()
        {
            try
            {
                // ReleaseMutex throws when this thread does not own the mutex, as in a second copy
                // where createdNew was false, or when _mutex is still null; both are swallowed
                // here.
                _mutex.ReleaseMutex();
            }
            catch (Exception) { }
        }
        #endregion

        #region Private Methods

        private static bool CheckForDuplicateInstance()
        {
            bool createdNew = false;
            // GetValue(0) takes the first GuidAttribute and throws if the assembly has none.
            string appGuid = ((System.Runtime.InteropServices.GuidAttribute)System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(
               typeof(System.Runtime.InteropServices.GuidAttribute), false).GetValue(0)).Value.ToString();

            // The Local\ prefix scopes the mutex name to the current user session.
            string mutexId = string.Format("Local\\{0}", appGuid);

            // Ownership is granted only when createdNew is true, so false means another process
            // already holds this name.
            _mutex = new Mutex(true, mutexId, out createdNew);
            return !createdNew;
        }

        private static void SetWindowFocus()
        {
            //Handle if Application already open
            string curProc = Process.GetCurrentProcess().ProcessName;
            // The result also contains the current process, which has the same name.
            Process[] other = Process.GetProcessesByName(curProc);
            if (other.Length > 0)
            {
                foreach (Process otherProc in other)
                {
                    if (otherProc.ProcessName.Equals(curProc))
                    {
                        SetForegroundWindow((int)otherProc.MainWindowHandle);
                    }
                }
            }

        }

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        private static void CreateDirectories()
        {
            // CreateDirectory does nothing for a folder that already exists and creates any
            // missing parent folders.
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.DordanorContentFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.DordanorInstallBaseFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.DordanorProductFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.IpsContentFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.IpsRegistrationFileFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.IpsTranscribedFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.PlatformIncomingFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.UsersFolder);
            Directory.CreateDirectory(UpgradeStudioConstants.Repositories.DeviceFilesFolder);
        }

        #endregion
    }
}
