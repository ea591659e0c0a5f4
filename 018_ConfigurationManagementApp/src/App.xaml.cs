/*
 * Sets up a single-instance WPF application. It picks and saves the UI language, shows a splash
 * screen and then runs the application. A named mutex, created when the type is first used,
 * decides which launch becomes the running instance. A later launch shows a message, tries to
 * restore and focus an existing window of the same process name, and exits. The language is chosen
 * before the App object is built, so every thread and the XAML loaded by InitializeComponent use
 * that culture. Errors during startup are logged rather than shown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;
using System.Windows;
using ConfigurationManagementApp.BaseClasses;
using ConfigurationManagementApp.Screens;
using Velledex.Dragon.Utility.Log;
using ConfigurationManagementApp.Properties;
using CMA.LanguageResources;

namespace ConfigurationManagementApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        

        /// <summary>
        ///  Declaration of a mutex to allow only one instance of the application to be created
        /// </summary>
        static readonly Mutex Mutex = new Mutex(true, ConfigurationManagementApp.Properties.Resources.mutexId);



        /// <summary>
        /// Constant for Show commond
        /// </summary>
        private const int CmdShow = 9;

        /// <summary>
        /// DLL import for SetForegroundWindow
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// DLL import for SHOWWINDOW
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindowAsync(HandleRef hWnd, int nCmdShow);



        private App()
        {
            
            //read in the language from user setting

            var languages = new Languages();

            // The tags of the supported languages are the only values allowed to remain in the
            // Language setting.
            var supportedLanguages = languages.GetLanguages();

            // An empty setting means no language has been stored yet, so the OS culture is tried
            // first.
            if (string.IsNullOrEmpty(ConfigurationManagementApp.Properties.Settings.Default.Language))
            {
                string language = Thread.CurrentThread.CurrentCulture.ToString();

                // The match is exact, so a culture whose tag is not in the list, such as a
                // regional variant, falls back to Languages.TagenUs.
                if (supportedLanguages.Any(supportedLanguage => supportedLanguage.Tag == language))
                {
                    ConfigurationManagementApp.Properties.Settings.Default.Language = language;
                }
                else
                {
                    ConfigurationManagementApp.Properties.Settings.Default.Language = Languages.TagenUs;

                }
            }
            else
            {
                string language = ConfigurationManagementApp.Properties.Settings.Default.Language;

                // A stored tag that is no longer supported is replaced, so CreateSpecificCulture
                // below always receives a supported tag.
                if (supportedLanguages.All(supportedLanguage => supportedLanguage.Tag != language))
                {
                    ConfigurationManagementApp.Properties.Settings.Default.Language = Languages.TagenUs;

                }
            }
            // Saving keeps the chosen or corrected language for the next start.
            ConfigurationManagementApp.Properties.Settings.Default.Save();

            string currentLanguage = ConfigurationManagementApp.Properties.Settings.Default.Language;

            var culture = CultureInfo.CreateSpecificCulture(currentLanguage);
            // The default cultures cover threads created later; the two current-thread assignments
            // cover this thread, which already exists.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;

            InitializeComponent();

        }

        [STAThread]
        private static void Main()
        {
            ILog logger = LogManager.Logger;
            
            try
            {
                // A zero timeout returns at once. The owning thread gets true because a mutex can
                // be re-entered; another process gets false because the first one still holds it.
                if (Mutex.WaitOne(TimeSpan.Zero, true))
                {
                    try
                    {
                        if (string.IsNullOrEmpty(ConfigurationManagementApp.Properties.Settings.Default.Language))
                        {
                            ConfigurationManagementApp.Properties.Settings.Default.Language = Thread.CurrentThread.CurrentCulture.ToString();
                            ConfigurationManagementApp.Properties.Settings.Default.Save();  
                        }

                        ConfigurationManagementApp.Properties.Settings.Default.Save();

                        string currentLanguage = ConfigurationManagementApp.Properties.Settings.Default.Language;
                        var culture = CultureInfo.CreateSpecificCulture(currentLanguage);
                        CultureInfo.DefaultThreadCurrentCulture = culture;
                        CultureInfo.DefaultThreadCurrentUICulture = culture;
                        Thread.CurrentThread.CurrentUICulture = culture;
                        Thread.CurrentThread.CurrentCulture = culture;
                        
                        // The display time is read once and handed to the splash screen.
                        int time = SplashTime();
                        

                        App app = new App();

                        var splashScreen = new SplScreen(time);

                        //For Loading Splash Images from a Files
                        try
                        {
                            var selectedSplashImages = splashScreen.GetSelectedSplashImage_ConfigFile();

                            // The configured image replaces the splash image only when it differs
                            // from the default name. An empty path from the folder lookup leaves
                            // the image set in XAML.
                            if (selectedSplashImages != ConfigurationManagementApp.Properties.Resources.defaultSplashImage)
                            {
                                var fullImageName = splashScreen.GetSelectedSplashImage_ActualFolder(selectedSplashImages);
                                if (fullImageName != string.Empty)
                                {
                                    splashScreen.SplshImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(fullImageName));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error("{0}", ex.Message + ex.StackTrace);
                        }
                        // Run blocks until the application shuts down, so the mutex stays held for
                        // the whole session.
                        app.Run(splashScreen);

                    }
                    catch (Exception ex)
                    {
                        logger.Error("{0}", ex.Message + ex.StackTrace);
                    }
                    // The mutex is released on this path even when Run threw, because the inner
                    // catch has already handled the exception.
                    Mutex.ReleaseMutex();
                }
                else
                {
                    MessageBox.Show(CMA_LanguageResource.ApplicationRunningMessage, (CMA_LanguageResource.ConfigurationManagement), MessageBoxButton.OK, MessageBoxImage.Hand);
                    string processName = Process.GetCurrentProcess().ProcessName;
                    // All processes with this executable name are returned, and the first one's
                    // main window is the one brought forward.
                    var processes = Process.GetProcessesByName(processName);
                    if (processes.Length > 0)
                    {
                        IntPtr hWnd = processes[0].MainWindowHandle;


                        ShowWindowAsync(new HandleRef(null, hWnd), CmdShow);

                        // ShowWindowAsync only posts the request to the other window's thread, so
                        // the pause gives the restore time to happen before the focus change.
                        Thread.Sleep(250);
                        SetForegroundWindow(processes[0].MainWindowHandle);


                    }
                }
            }
            catch (IOException ex)
            {
                logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            catch (InvalidOperationException ex)
            {
                logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            catch (Exception ex)
            {
                logger.Error("{0}", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the splash display time from settings and keeps it in the range 1 to 20. A
        /// setting of 0 or 25 gives 10, and 15 stays 15.
        /// </summary>
        private static int SplashTime()
        {
            int time;
            try
            {
                time = ConfigurationManagementApp.Properties.Settings.Default.SplashDefaultDisplayTime;
            }
            catch (Exception)
            {
                // A setting that cannot be read falls back to the same default of 10.
                time = 10;
            }
            if ((time < 1) || (time > 20))
            {
                time = 10;
            }
            return time;
        }

    }
}
