using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CMA.LanguageResources;
using ConfigurationManagementApp.BaseClasses;
using ConfigurationManagementApp.Interfaces;
using ConfigurationManagementApp.Properties;
using ConfigurationManagementApp.Screens;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Utility.Log;

namespace ConfigurationManagementApp
{
    /// <summary>
    /// The configurations on the PC and on the connected unit side by side, with the unit list,
    /// connect and disconnect, copy both ways, delete, print and the language. The window owns
    /// Master, which does each job. Jobs run on their own STA thread, because Master opens the
    /// CopyError dialog and the print dialog itself; Master reports back through the public
    /// methods below, which pass to the window's thread.
    /// </summary>
    public partial class MainWindow
    {
        private readonly ILog _logger;
        private Master _master;
        private TreeRootViewModel _pcRoot;
        private TreeRootViewModel _deviceRoot;
        private volatile string _connectedDevice;
        private volatile bool _isUiInitializeComplete;

        /// <summary>
        /// Occurs with each step of InitializeUi, for the splash screen's status line.
        /// </summary>
        public event EventHandler<string> ChangeSplashLabel;

        /// <summary>
        /// Gets whether InitializeUi has finished; the splash screen stays until it has.
        /// </summary>
        public bool IsUiInitializeComplete
        {
            get { return _isUiInitializeComplete; }
        }

        public MainWindow(ILog logger)
        {
            InitializeComponent();
            _logger = logger;

            var languages = new Languages();
            CmbLanguage.ItemsSource = languages.GetLanguages();
            CmbLanguage.SelectedItem = languages.SelectedLanguage;
            CmbLanguage.SelectionChanged += CmbLanguage_SelectionChanged;
            SetConnectionIcon(false);
        }

        /// <summary>
        /// Creates Master, reads the PC store and looks for connected units. Runs on its own STA
        /// thread while the splash screen shows.
        /// </summary>
        public void InitializeUi()
        {
            try
            {
                SplashLabel(CMA_LanguageResource.SplashLoadingSettingsMessage);
                _master = new Master(this, _logger);
                _master.LoadAppConfigSettings();
                _master.ObjDevPlatform.GetCommManagerHandle().ConnectedPlatformsListChanged += OnConnectedPlatformsListChanged;

                SplashLabel(CMA_LanguageResource.SplashLoadingConfigMessage);
                _master.InitPcSide();
                UpdatePcConfigs();

                SplashLabel(CMA_LanguageResource.SplashSearchingTrexMessage);
                ShowDevices(_master.GetConnectedDeviceList());
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            finally
            {
                _isUiInitializeComplete = true;
            }
        }

        #region Called by Master and PrintManager

        public void ShowUserMessage(string message, string caption)
        {
            Dispatcher.Invoke(new Action(() => MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information)));
        }

        /// <summary>
        /// Shows a status; a status holding {0} takes the item, such as the file being copied.
        /// </summary>
        public void UpdateUiStatus(string status, string item = null)
        {
            var text = item == null ? status : string.Format(status, item);
            Dispatcher.Invoke(new Action(() => TxtStatus.Text = text));
        }

        public void ShowProgressBar(bool isVisible)
        {
            Dispatcher.Invoke(new Action(() => PrgBusy.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed));
        }

        /// <summary>
        /// Shows the PC list that Master read last.
        /// </summary>
        public void UpdatePcConfigs()
        {
            var configs = _master.GetConfigList(true);
            Dispatcher.Invoke(new Action(() =>
            {
                _pcRoot = BuildTree(CMA_LanguageResource.PcConfigurations, configs);
                TreeViewPcConfigs.ItemsSource = new List<TreeRootViewModel> { _pcRoot };
            }));
        }

        /// <summary>
        /// Reads the unit's configurations again and shows them.
        /// </summary>
        public void UpdateDeviceConfigs()
        {
            var configs = _master.GetConfigList(false);
            Dispatcher.Invoke(new Action(() => ShowDeviceConfigs(configs)));
        }

        #endregion

        #region Jobs

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            var platformId = CmbDevices.SelectedItem as string;
            if (_master == null || platformId == null)
            {
                ShowUserMessage(CMA_LanguageResource.NoTrexConnected, CMA_LanguageResource.ConfigurationManagement);
                return;
            }
            RunJob(() =>
            {
                UpdateUiStatus(CMA_LanguageResource.StatusConnectingUnit);
                if (!_master.GetConnectedDeviceList().Contains(platformId))
                {
                    UpdateUiStatus(CMA_LanguageResource.StatusConnectionError);
                    return;
                }
                _master.ConnectDevice(platformId);
                _connectedDevice = platformId;
                Dispatcher.Invoke(new Action(() => SetConnectionIcon(true)));
                UpdateUiStatus(CMA_LanguageResource.StatusReadingTrexConfig);
                var configs = _master.GetConfigList(false);
                Dispatcher.Invoke(new Action(() => ShowDeviceConfigs(configs)));
                UpdateUiStatus(configs.Count > 0 ? CMA_LanguageResource.StatusLoadedTrexConfig : CMA_LanguageResource.StatusNoAvailableTrexConfig);
            });
        }

        /// <summary>
        /// Stays enabled while a job runs: Master then stops the job at its next configuration.
        /// </summary>
        private void BtnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            if (_master == null || _connectedDevice == null)
            {
                return;
            }
            UpdateUiStatus(CMA_LanguageResource.StatusDisconnectingUnit);
            _master.DisconnectDevice();
            ForgetDevice();
        }

        private void BtnCopyToDevice_Click(object sender, RoutedEventArgs e)
        {
            var selected = Selected(_pcRoot);
            if (selected.Count == 0)
            {
                return;
            }
            if (_connectedDevice == null)
            {
                ShowUserMessage(CMA_LanguageResource.NoTrexConnected, CMA_LanguageResource.CopyConfiguration);
                return;
            }
            RunJob(() => _master.MovePcToTrex(selected, MemoryType.SdMemory));
        }

        private void BtnCopyToPc_Click(object sender, RoutedEventArgs e)
        {
            var selected = Selected(_deviceRoot);
            if (selected.Count > 0)
            {
                RunJob(() => _master.MoveTrexToPc(selected, MemoryType.SdMemory));
            }
        }

        private void BtnDeletePc_Click(object sender, RoutedEventArgs e)
        {
            var selected = Selected(_pcRoot);
            if (selected.Count > 0 && ConfirmDelete())
            {
                RunJob(() => _master.DeletePcConfigs(selected));
            }
        }

        private void BtnDeleteDevice_Click(object sender, RoutedEventArgs e)
        {
            var selected = Selected(_deviceRoot);
            if (selected.Count > 0 && ConfirmDelete())
            {
                RunJob(() => _master.DeleteDeviceConfigs(selected));
            }
        }

        /// <summary>
        /// Prints the checked PC configurations.
        /// </summary>
        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            var selected = Selected(_pcRoot);
            if (selected.Count > 0)
            {
                RunJob(() => _master.DoPrint(selected));
            }
        }

        /// <summary>
        /// Points the PC directory at another folder; the store is the database folder in it.
        /// </summary>
        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = CMA_LanguageResource.SelectConfigLocation, SelectedPath = Settings.Default.PCDirectoryPath })
            {
                if (_master == null || dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                Settings.Default.PCDirectoryPath = dialog.SelectedPath;
                Settings.Default.Save();
                SplScreen.SaveAppConfiguaraion();
                Directory.CreateDirectory(Settings.Default.PCDirectoryPath + Properties.Resources.PCDatabasePath);
                UpdateUiStatus(CMA_LanguageResource.StatusReadingPcConfig);
                _master.InitPcSide();
                UpdatePcConfigs();
                UpdateUiStatus(string.Empty);
            }
        }

        /// <summary>
        /// The language is read at start, so a change asks to restart.
        /// </summary>
        private void CmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var language = CmbLanguage.SelectedItem as Language;
            if (language == null || language.Tag == Settings.Default.Language)
            {
                return;
            }
            Settings.Default.Language = language.Tag;
            Settings.Default.Save();
            if (MessageBox.Show(CMA_LanguageResource.LanguageRestart, CMA_LanguageResource.LanguageRestartTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
                Process.Start(Application.ResourceAssembly.Location);
            }
        }

        #endregion

        #region Helpers

        private void SplashLabel(string text)
        {
            var handler = ChangeSplashLabel;
            if (handler != null)
            {
                Dispatcher.Invoke(new Action(() => handler(this, text)));
            }
        }

        /// <summary>
        /// Runs a job on its own STA thread, with the lists and buttons other than Disconnect
        /// disabled until it ends.
        /// </summary>
        private void RunJob(Action job)
        {
            GrdConfigs.IsEnabled = false;
            PnlDevice.IsEnabled = false;
            var thread = new Thread(() =>
            {
                try
                {
                    job();
                }
                catch (Exception ex)
                {
                    _logger.Error("{0}", ex.Message + ex.StackTrace);
                }
                finally
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GrdConfigs.IsEnabled = true;
                        PnlDevice.IsEnabled = true;
                    }));
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private void OnConnectedPlatformsListChanged(object sender, ConnectedPlatformsListChangedEventArgs e)
        {
            var connected = _connectedDevice;
            if (connected != null && !e.AvailableDevices.Contains(connected))
            {
                _master.DisconnectDevice();
                Dispatcher.Invoke(new Action(ForgetDevice));
            }
            ShowDevices(e.AvailableDevices);
        }

        private void ShowDevices(List<string> devices)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                CmbDevices.ItemsSource = devices;
                CmbDevices.SelectedItem = devices.Contains(_connectedDevice ?? string.Empty) ? _connectedDevice : devices.FirstOrDefault();
                if (devices.Count == 0)
                {
                    TxtStatus.Text = CMA_LanguageResource.NoTrexConnected;
                }
            }));
        }

        private void ForgetDevice()
        {
            _connectedDevice = null;
            _master.ObjDevPlatform.ClearConfigList();
            ShowDeviceConfigs(null);
            SetConnectionIcon(false);
            TxtStatus.Text = CMA_LanguageResource.StatusDisconnectedUnit;
        }

        private void ShowDeviceConfigs(List<IConfigTocEntry> configs)
        {
            _deviceRoot = configs == null ? null : BuildTree(CMA_LanguageResource.TrexConfigurations, configs);
            TreeViewDeviceConfigs.ItemsSource = _deviceRoot == null ? null : new List<TreeRootViewModel> { _deviceRoot };
        }

        private void SetConnectionIcon(bool isConnected)
        {
            ImgConnection.Source = new BitmapImage(new Uri(isConnected ? GlobalData.ConnectDevIconPath : GlobalData.DisconnectDevIconPath));
        }

        private bool ConfirmDelete()
        {
            return MessageBox.Show(CMA_LanguageResource.DeleteConfigurationsWarningMessage, CMA_LanguageResource.Delete,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private static List<TreeViewModel> Selected(TreeRootViewModel root)
        {
            return root == null ? new List<TreeViewModel>() : root.Children.Where(config => config.IsChecked == true).ToList();
        }

        /// <summary>
        /// One root with a checkable node per configuration, in natural name order; each node
        /// lists the configuration's tag, manufacturer, device type and date.
        /// </summary>
        private static TreeRootViewModel BuildTree(string name, IEnumerable<IConfigTocEntry> configs)
        {
            var root = new TreeRootViewModel(name) { TreeViewType = TreeViewNode.Root };
            foreach (var entry in configs ?? Enumerable.Empty<IConfigTocEntry>())
            {
                var config = new TreeViewModel(entry.Name) { TreeViewType = TreeViewNode.Config, ToolTipText = entry.Descriptor };
                config.Children.Add(new TreeConfigViewModel(CMA_LanguageResource.Tag + ": " + entry.Tag));
                config.Children.Add(new TreeConfigViewModel(CMA_LanguageResource.Manufacturer + ": " + entry.MfgId));
                config.Children.Add(new TreeConfigViewModel(CMA_LanguageResource.DeviceType + ": " + entry.DevType));
                config.Children.Add(new TreeConfigViewModel(CMA_LanguageResource.Date + ": " + entry.DateModified));
                root.Children.Add(config);
            }
            root.Children.Sort();
            root.InitializeItem();
            return root;
        }

        #endregion
    }
}
