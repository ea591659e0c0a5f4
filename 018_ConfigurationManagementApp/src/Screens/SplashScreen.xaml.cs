/*
 * Runs the startup splash window. The constructor makes sure the PC data folder exists, creates
 * and centers the main window, and prepares a timer. After the splash renders, the main window's
 * InitializeUi runs on an STA thread and reports progress to the status label through
 * ChangeSplashLabel. Timer ticks wait for IsUiInitializeComplete, then close the splash and show
 * the main window. Helpers also write PCDirectoryPath back to the config file and look up a splash
 * image.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Velledex.Dragon.Utility.Log;


namespace ConfigurationManagementApp.Screens
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplScreen : Window
    {
        readonly MainWindow _mainWindow;
        readonly ILog _logger = LogManager.Logger;
        readonly DispatcherTimer _dispatcherTimer;

        public SplScreen(int timeToShow)
        {
            this.InitializeComponent();

            _logger.Info("{0}", "Starting log");

            //To create application data folder for CMA
            try
            {
                // The folder and subpath are joined by plain concatenation, so no separator is
                // inserted between them.
                var pcDatabaseFolderPath = Properties.Settings.Default.PCDirectoryPath + Properties.Resources.PCDatabasePath;
                // An empty or missing directory setting is replaced by the expanded default from
                // the resources and saved, so the next launch starts from that path.
                if (string.IsNullOrEmpty(Properties.Settings.Default.PCDirectoryPath) || !Directory.Exists(Properties.Settings.Default.PCDirectoryPath))
                {
                    Properties.Settings.Default.PCDirectoryPath = Environment.ExpandEnvironmentVariables(Properties.Resources.TocRepositoryPath);
                    Properties.Settings.Default.Save();
                    pcDatabaseFolderPath = Properties.Settings.Default.PCDirectoryPath + Properties.Resources.PCDatabasePath;

                    if (!Directory.Exists(pcDatabaseFolderPath))
                    {
                        Directory.CreateDirectory(pcDatabaseFolderPath);
                    }
                }

                // Covers the case where the configured directory exists but its database subfolder
                // does not. CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(pcDatabaseFolderPath) && !Directory.Exists(pcDatabaseFolderPath))
                {
                    Directory.CreateDirectory(pcDatabaseFolderPath);
                }

                // Any exception in this block is logged and construction goes on, leaving the main
                // window and timer fields null if they were not yet set.
                _mainWindow = new MainWindow(_logger);
                _mainWindow.ChangeSplashLabel += ChangeStatusLabel;

                //set spalsh screen center
                var desktopWorkingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                // Centers on the primary screen's working area, which excludes the taskbar; for
                // example, a 1040-pixel-high area and a 300-pixel-high window give Top = 370.
                Top = (desktopWorkingArea.Height - this.Height) / 2;
                Left = (desktopWorkingArea.Width - this.Width) / 2;
                //set  CMA main window center
                _mainWindow.Top = (desktopWorkingArea.Height - _mainWindow.Height) / 2;
                _mainWindow.Left = (desktopWorkingArea.Width - _mainWindow.Width) / 2;
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // The interval is in whole seconds. With timeToShow = 3, the first check comes 3
                // seconds after rendering, and further checks follow every 3 seconds until the
                // handler detaches.
                _dispatcherTimer.Interval = new TimeSpan(0, 0, timeToShow);
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Save new directory path
        /// </summary>
        public static void SaveAppConfiguaraion()
        {
            //it should normally be validated that config values are valid
            try
            {
                // The config file is found beside the executing assembly. CodeBase is a URI, and
                // unescaping turns sequences such as %20 back into spaces.
                var codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                var dir = Path.GetDirectoryName(path);
                var exePath = dir + Properties.Resources.ConfigFile;

                var xmlContent = File.ReadAllText(exePath);

                var xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlContent);

                var listofNodes = xmlDocument.GetElementsByTagName(Properties.Resources.SettingNode);

                // Only the first setting element whose name attribute matches the PCDirectoryPath
                // resource is changed, and the value is written into that element's first child
                // node.
                foreach (var node in listofNodes.Cast<XmlNode>().Where(node => node.Attributes != null && node.Attributes[Properties.Resources.NameAttribute].InnerText == Properties.Resources.PCDirectoryPath))
                {
                    node.ChildNodes[0].InnerText = Properties.Settings.Default.PCDirectoryPath;
                    break;
                }

                xmlDocument.Save(exePath);
            }
            catch (Exception)
            {
               // IGNORE exception intentionally 
            }
        }

        /// <summary>
        /// Get Selected Splash Image name from config File
        /// </summary>
        public string GetSelectedSplashImage_ConfigFile()
        {
            var selectedSplashImage = string.Empty;
            try
            {
                if (Properties.Settings.Default.SplashImage != null)
                {
                    selectedSplashImage = Properties.Settings.Default.SplashImage;
                }
            }
            catch (Exception)
            {
                selectedSplashImage = string.Empty;
            }
            return selectedSplashImage;
        }

        /// <summary>
        /// Get actual Splash Image from CMA Folder
        /// </summary>
        public string GetSelectedSplashImage_ActualFolder(string imageName)
        {
            var selectedSplashImagePath = string.Empty;
            try
            {
                // Searches under the current working directory, unlike SaveAppConfiguaraion, which
                // uses the assembly's folder.
                var workingDirectory = Directory.GetCurrentDirectory();

                if (Directory.Exists(workingDirectory + Properties.Resources.SplashScreenFolder))
                {
                    // imageName serves as a search pattern. The EndsWith check then keeps the
                    // first path ending with that literal text, so a wildcard pattern such as
                    // *.png yields an empty result.
                    var imageList = Directory.GetFiles(workingDirectory + Properties.Resources.SplashScreenFolder, imageName, SearchOption.TopDirectoryOnly);

                    if (imageList.Length > 0)
                    {
                        foreach (var image in imageList)
                        {
                            if (image.EndsWith(imageName))
                            {
                                selectedSplashImagePath = image;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                selectedSplashImagePath = string.Empty;
            }
            return selectedSplashImagePath;
        }


        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
         
            // Keeps the splash up while initialization is still running. If the main window was
            // never created, the first tick closes the splash and shows nothing.
            if (_mainWindow != null && !_mainWindow.IsUiInitializeComplete)
            {
                return;
            }
            try
            {
                this.Close(); //close this window in elapse of timertick

                // Detaching the handler stops later ticks from closing and showing again.
                this._dispatcherTimer.Tick -= dispatcherTimer_Tick;

                if (_mainWindow != null)
                {
                    _mainWindow.Show();
                }
            }
            catch (Exception)
            {
                //ignore 
            }
        }

        void ChangeStatusLabel(object sender, string splashLableText)
        {
            LblStatus.Content = splashLableText;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            _dispatcherTimer.Start();

            if (_mainWindow != null)
            {
                // ContentRendered fires after the splash is first drawn, so the splash is visible
                // before the work starts, and the timer's wait counts from that moment. The thread
                // needs STA because WPF objects can only be created on STA threads.
                var thr = new Thread(_mainWindow.InitializeUi);
                thr.SetApartmentState(ApartmentState.STA);
                thr.Start();
            }
        }
    }
}
