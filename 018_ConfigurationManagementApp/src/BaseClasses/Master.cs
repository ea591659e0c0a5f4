/*
 * Moves, prints and deletes configuration files between a local PC folder and a connected device,
 * and reports progress and errors through the main window. The constructor builds a bootstrapper
 * whose file and communication managers back the PC and device platforms, and InitPcSide then sets
 * the PC folder that the copy, print and delete paths check before touching files. Each copy loop
 * goes over the selected tree items, checks sizes against free space, resolves name clashes with
 * the user, and routes each file through a staging folder via TransferFileToDevice or
 * TransferFileToPc. A shared interlocked flag lets DisconnectDevice stop a running loop between
 * items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using CMA.LanguageResources;
using ConfigurationManagementApp;
using ConfigurationManagementApp.Interfaces;
using ConfigurationManagementApp.Properties;
using ConfigurationManagementApp.Screens;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Utility.Log;

namespace ConfigurationManagementApp.BaseClasses
{
    /// <summary>
    /// Holds the platforms, the print manager and the window for one session, and runs the
    /// user-level configuration operations through them. Results come back as booleans, and errors
    /// are either logged or shown as messages in the window.
    /// </summary>
    internal class Master
    {
        #region "Private Constants"

        /// <summary>
        /// These fixed identifiers are passed to the bootstrapper in the constructor, and AppName
        /// also prefixes the per-instance application id.
        /// </summary>
        private const string AppName = "ConfigurationManagement.Application";
        private const string FileSystemId = "CmaFileSystem";
        private const string TransferSystemId = "CmaLdtConsumer";

        #endregion

        #region "Public Variables"

        /// <summary>
        /// The public objects are created once in the constructor. The operations below reach the
        /// file manager and the communication manager through the two platforms.
        /// </summary>
        public IPcPlatform ObjPcPlatform;
        public IDevicePlatform ObjDevPlatform;
        public IPrintManager ObjPrintManager;
        public MainWindow ObjMainWindow;
        #endregion

        #region "Private Variables"
        /// <summary>
        /// The bootstrapper is kept for the lifetime of this object, and its FileManager and
        /// CommManager are handed to the platforms.
        /// </summary>
        private CmaBootStrapper _bootStrapper;

        private ILog _logger;

        /// <summary>
        /// This is the backing store for OperationInterrupted: 1 means interrupted and 0 means not,
        /// matching Convert.ToInt32 of true and false. It is an int so that Interlocked can read
        /// and write it atomically.
        /// </summary>
        private int _operationInterrupted;

        private bool OperationInterrupted
        {
            get
            {
                // CompareExchange swaps 1 for 1, so it never changes the stored value and only
                // returns the current one atomically. Comparing that result to 1 gives true only
                // when the flag is set.
                return Interlocked.CompareExchange(ref _operationInterrupted, Convert.ToInt32(true),
                    Convert.ToInt32(true)) == Convert.ToInt32(true);
            }
            set
            {
                // Interlocked.Exchange stores the new value atomically, so a loop polling the
                // getter sees a value set by DisconnectDevice.
                if (value)
                    Interlocked.Exchange(ref _operationInterrupted, Convert.ToInt32(true));
                else
                    Interlocked.Exchange(ref _operationInterrupted, Convert.ToInt32(false));
            }
        }

        /// <summary>
        /// This caches the last PC folder path computed by InitPcSide or LoadAppConfigSettings.
        /// Only InitPcSide copies it into ObjPcPlatform.PcDirPath. LoadAppConfigSettings stores the
        /// bare setting without the database sub-path and passes it nowhere.
        /// </summary>
        private string _txtPcDirPath = string.Empty;

        #endregion

        #region "public method"
        /// <summary>
        /// Provide member initialization activities for this class.
        /// </summary>
        /// <param name="objUiWindow">MainWindow object</param>
        public Master(MainWindow objUiWindow,ILog logger)
        {
            // The flag starts cleared, so no loop sees a stale interruption.
            OperationInterrupted = false;
            _logger = logger;
            // Builds an id unique to this instance: the app name, a dot, and a Guid in the n
            // format, which is 32 hex digits with no hyphens. Each Master instance therefore
            // registers under a different id.
            var applicationId = string.Format("{0}.{1:n}", AppName, Guid.NewGuid());
            _bootStrapper = new CmaBootStrapper();
            // This call must come before the platforms are built, because they are constructed
            // from the FileManager and CommManager it sets up.
            _bootStrapper.CreateWithoutContainer(applicationId, FileSystemId, TransferSystemId,logger);
            ObjPcPlatform = new PcPlatform(_bootStrapper.FileManager,logger);
            ObjDevPlatform = new DevicePlatform(_bootStrapper.CommManager);
            // The print manager is given the same window that this object reports its messages
            // through.
            ObjPrintManager = new PrintManager(objUiWindow);
            ObjMainWindow = objUiWindow;
        }

        /// <summary>
        /// Initializes the PC side.
        /// </summary>
        public void InitPcSide()
        {
            try
            {
                // The working PC folder is the configured base directory with the database
                // sub-path appended. MovePcToTrex and SelectedConfigsSize rebuild the same
                // concatenation for their file paths, so the two must stay in step.
                _txtPcDirPath = Settings.Default.PCDirectoryPath + Resources.PCDatabasePath;
                ObjPcPlatform.PcDirPath = _txtPcDirPath;
                // Init runs only after PcDirPath is set, so it works on the new folder. This
                // method is called again after each PC delete and after each successful transfer
                // to the PC, so the PC platform is re-initialised against the folder each time.
                ObjPcPlatform.Init();
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only an access-denied error is handled here. Any other exception from Init
                // propagates to the caller.
                _logger.Error("{0}",ex.Message+ex.StackTrace);
                ObjMainWindow.ShowUserMessage(CMA_LanguageResource.ConfigAccessErrorMessage + ex.Message + ex.StackTrace,
                    CMA_LanguageResource.ConfigurationManagement);
                // After the message, every process that has this process's name is killed, and
                // that includes the current one. The application therefore ends here when the
                // folder cannot be accessed.
                var currentProcess = Process.GetCurrentProcess().ProcessName;
                Process[] localByName = Process.GetProcessesByName(currentProcess);
                foreach (Process process in localByName)
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Initializes the device side.
        /// </summary>
        /// <param name="platformId">The platform identifier.</param>
        public void InitDeviceSide(string platformId)
        {
            // Device initialisation is keyed by the platform id, which this method only forwards.
            ObjDevPlatform.Init(platformId);
        }

        /// <summary>
        /// Connects the device.
        /// </summary>
        /// <param name="platformId">The platform identifier.</param>
        public void ConnectDevice(string platformId)
        {
            // The connection is also keyed by platform id and is handled entirely by the device
            // platform.
            ObjDevPlatform.ConnectDevice(platformId);
        }

        /// <summary>
        /// Disconnects the device.
        /// </summary>
        public void DisconnectDevice()
        {
            // The flag is raised before disconnecting, so a running MovePcToTrex, MoveTrexToPc or
            // DeleteDeviceConfigs loop stops before its next item. Those loops clear the flag on
            // entry, so a disconnect made before they start has no effect on them.
            OperationInterrupted = true;
            ObjDevPlatform.DisconnectDevice();
        }

        /// <summary>
        /// Gets the connected device list.
        /// </summary>
        /// <returns>List of strings</returns>
        public List<string> GetConnectedDeviceList()
        {
            // The list comes straight from the communication manager handle rather than from a
            // member of the device platform.
            return ObjDevPlatform.GetCommManagerHandle().GetAllConnectedDevices();
        }

        /// <summary>
        /// Loads the application configuration settings.
        /// </summary>
        public void LoadAppConfigSettings()
        {
            // This only refreshes the cached field. ObjPcPlatform.PcDirPath stays as InitPcSide
            // left it.
            _txtPcDirPath = Settings.Default.PCDirectoryPath;
        }

        /// <summary>
        /// Gets the configuration list.
        /// </summary>
        /// <param name="isPcConfigs">if set to <c>true</c> [is pc configs].</param>
        /// <returns>List of IConfigTocEntry</returns>
        public List<IConfigTocEntry> GetConfigList(bool isPcConfigs)
        {
            // Passing false selects the device list and passing true selects the PC list.
            if (isPcConfigs == false)
            {
                return ObjDevPlatform.GetConfigList();
            }
            return ObjPcPlatform.GetConfigList();
        }

        /// <summary>
        /// Does the print.
        /// </summary>
        /// <param name="selectedConfigList">The selected configuration list.</param>
        /// <returns>status as a boolean</returns>
        public bool DoPrint(IEnumerable<TreeViewModel> selectedConfigList)
        {
            // The result starts false, so an empty selection, a selection where no file could be
            // read, or an exception all return false.
            bool isPrinted = false;
            // This list tracks only the configs whose files were read, so only those are unchecked
            // after a successful print.
            var selectedConfigs = new List<TreeViewModel>();
            try
            {
                var fileNameList = new List<string>();
                var fileData = new List<string>();
                var responsData = string.Empty;
                foreach (var config in selectedConfigList)
                {
                    // The file name is the tree item's name plus the configuration extension. For
                    // example, a config named Line1 is read from Line1 followed by that extension
                    // in the PC folder.
                    var configName = config.Name + Resources.hcfConfigEx;
                    // A read is attempted only when the PC folder is set and exists on disk.
                    if (!string.IsNullOrEmpty(ObjPcPlatform.PcDirPath)&&Directory.Exists(ObjPcPlatform.PcDirPath))
                    {
                        responsData = ObjPcPlatform.GetFileManagerHandle().ReadConfig(Path.Combine(ObjPcPlatform.PcDirPath,configName));
                    }
                    // An empty read counts as a failure for that config. The user is told, the
                    // config is left out of the print, and the loop carries on with the rest.
                    if (!string.IsNullOrEmpty(responsData))
                    {
                        fileNameList.Add(configName);
                        fileData.Add(responsData);
                        selectedConfigs.Add(config);
                    }
                    else
                    {
                        ObjMainWindow.ShowUserMessage(string.Format(CMA_LanguageResource.PrintingErrorMessage, config.Name, "\n\n"),CMA_LanguageResource.PrintConfiguration);
                    }
                }
                // Nothing goes to the print manager when no config could be read, so isPrinted
                // stays false.
                if (fileNameList.Count > 0)
                {
                    // File names and contents are passed as two parallel lists whose indexes
                    // match: entry i of each belongs to the same config.
                    isPrinted = ObjPrintManager.PrintConfiguration(fileNameList, fileData);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("{0}",ex.Message+ex.StackTrace);
                isPrinted = false;
            }
            finally
            {
                // Unchecking happens only after a successful print, so after a failure the
                // selection remains in place for another attempt.
                if (isPrinted)
                    foreach (var config in selectedConfigs)
                        config.IsChecked = false;
            }
            return isPrinted;
        }

    
        /// <summary>
        /// Actuals the directory path.
        /// </summary>
        /// <param name="dirPath">The dir path.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="eMemoryType">Type of the e memory.</param>
        /// <returns>System.String.</returns>
        public string ActualDirectoryPath(string dirPath, string fileName, MemoryType eMemoryType)
        {
            //Add "hart" folder for Hcf Config file
            string actualDirPath = string.Empty;
            // Only names that contain the configuration extension get a folder. Any other name
            // yields an empty string.
            if (fileName.Contains(Resources.hcfConfigEx))
            {
                // An existing HART subfolder is reused. Otherwise it is created and its full path
                // is returned, so a matching name always gets back a folder that exists.
                if (Directory.Exists(Path.Combine(dirPath, Resources.HART)))
                {
                    actualDirPath = Path.Combine(dirPath, Resources.HART);
                }
                else
                {
                    var dir = Directory.CreateDirectory(Path.Combine(dirPath, Resources.HART));
                    actualDirPath=dir.FullName;
                }
            }
            return actualDirPath;
        }

        /// <summary>
        /// Moves the pc to Trex.
        /// </summary>
        /// <param name="selectedConfigList">The selected configuration list.</param>
        /// <param name="selectedMemoryType">Type  of the selected memory.</param>
        /// <returns>status as a boolean.</returns>
        public bool MovePcToTrex(IEnumerable<TreeViewModel> selectedConfigList, MemoryType selectedMemoryType)
        {
            // This holds the outcome of the last config processed. Each transfer, skip or failure
            // overwrites it, so with a multi-selection only the final item's result is returned.
            bool isTransfered = false;
            // This is set when the PC folder is missing. It stops the loop and makes the per-item
            // finally show the database-location message instead of unchecking the config.
            bool isTocFile = false;
            // The flag is cleared at entry, so only a DisconnectDevice that arrives during this
            // loop stops it.
            OperationInterrupted = false;
            try
            {
                foreach (var config in selectedConfigList)
                {
                    // The flag is checked once per config, before any work on it, so a transfer
                    // already under way finishes first. This check sits outside the try, so the
                    // interrupted config keeps its checkbox. The flag is reset so that later
                    // operations start clean.
                    if (OperationInterrupted)
                    {
                        OperationInterrupted = false;
                        break;
                    }
                    // This per-config marker records a missing source file, and the finally below
                    // reports it.
                    bool invalidFile = false;
                    try
                    {
                        var fileName = config.Name + Resources.hcfConfigEx;
                        // The path is built from the settings, not from ObjPcPlatform.PcDirPath.
                        // After InitPcSide both name the same folder.
                        var filePath =
                                            Path.Combine(
                                                Settings.Default.PCDirectoryPath + Resources.PCDatabasePath,
                                                fileName);
                        ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusTransferStarted,fileName);
                        // fileName always carries the extension text, so this test fails only when
                        // both the name and the extension are empty.
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // This break leaves the whole foreach, after the finally has shown the
                            // database message for this config.
                            if (!Directory.Exists(GetConfigurationDbPath()))
                            {
                                isTocFile = true;
                                break;
                            }
                            // The throw lands in the catch below, which logs it and sets the
                            // result to false. The finally then reports the invalid name.
                            if (!File.Exists(filePath))
                            {
                                invalidFile = true;
                                throw new Exception();
                            }
                        }
                        // Both sizes come from helpers that return 0 on error. If the device query
                        // fails, availableSpace is 0 and the check below fires even for an empty
                        // file, since 0 >= 0.
                        var configSize = SelectedConfigsSize(config, true);
                        var availableSpace = GetDeviceFreeMemorySize();
                        // Equal sizes count as not enough: a 4096-byte config with 4096 bytes free
                        // is refused. The method then returns false at once and skips the
                        // remaining configs. The finally blocks still uncheck this config and
                        // clear the status.
                        if (configSize >= availableSpace)
                        {
                            var message = CMA_LanguageResource.NotEnoughSpaceErrorMessage +
                                            "\n" + CMA_LanguageResource.SelectedConfigSize + configSize + "\n" + CMA_LanguageResource.AvailableDiskSpace +
                                            availableSpace;
                            ObjMainWindow.ShowUserMessage(message, CMA_LanguageResource.CopyConfiguration);
                            return false;
                        }
                        string source;
                        string destConfigPath;
                        if (!string.IsNullOrEmpty(ObjPcPlatform.PcDirPath) && Directory.Exists(ObjPcPlatform.PcDirPath))
                        {
                            source = ObjPcPlatform.PcDirPath;
                            // destConfigPath is in fact the source file on the PC: the PC folder,
                            // a backslash and the file name. TransferFileToDevice copies from this
                            // path.
                            destConfigPath = source + @"\" + fileName;
                        }
                        else
                        {
                            // A missing PC folder is handled like a missing database: the loop
                            // stops and the location message is shown.
                            isTocFile = true;
                            break;
                        }
                        // A name clash on the device opens the CopyError dialog, which loops until
                        // the user resolves the clash or closes it without OK.
                        if (ObjDevPlatform.DoesFileExist(fileName))
                        {
                            var overwriteError = new CopyError
                            {
                                LblError = { Content = string.Format(CMA_LanguageResource.ConfigExistsMessage, config.Name) }
                            };
                            var isDialogDone = false;
                            // Each pass shows the dialog again. The Rename branch clears the text
                            // box and resets IsOkPressed before looping back.
                            while (!isDialogDone)
                            {
                                overwriteError.ShowDialog();
                                // Closing without OK counts as success with nothing copied: the
                                // result is set true, and this break leaves only the while loop.
                                // The per-item finally then still unchecks the config.
                                if (overwriteError.IsOkPressed == false)
                                {
                                    isTransfered = true;
                                    ObjMainWindow.UpdateUiStatus("");
                                    break;
                                }
                                // The name before any rename is kept so that the permission
                                // message names the file that clashed.
                                string originalFileName = fileName;
                                switch (overwriteError.UserOption)
                                {
                                    case Selected.Overwrite:
                                        try
                                        {
                                            // These are the same folder and source checks as
                                            // before the dialog, repeated because the user may
                                            // have waited at the dialog.
                                            if (!string.IsNullOrEmpty(fileName))
                                            {
                                                if (!Directory.Exists(GetConfigurationDbPath()))
                                                {
                                                    isTocFile = true;
                                                    // This return leaves the method directly. The
                                                    // finally blocks still run, showing the database
                                                    // message and clearing the status.
                                                    return isTransfered;
                                                }
                                                if (!File.Exists(filePath))
                                                {
                                                    invalidFile = true;
                                                    throw new Exception();
                                                }
                                            }
                                            // The source is sent under fileName with no rename.
                                            // After an earlier Rename pass that also clashed,
                                            // fileName holds that other name, so the source is
                                            // written over that device file.
                                            isTransfered = TransferFileToDevice(destConfigPath, fileName,false,string.Empty);
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            ObjMainWindow.ShowUserMessage(string.Format(CMA_LanguageResource.CopyOverwritePermissionErrorMessage, originalFileName, "\n\n"), CMA_LanguageResource.CopyConfiguration);
                                            // continue restarts the while loop, so after a
                                            // permission error the user sees the dialog again
                                            // instead of the config being dropped.
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        // Any other failure, including the missing-file throw
                                        // above, is absorbed by the empty catch, and the dialog
                                        // ends. A missing source is still reported by the per-item
                                        // finally, because invalidFile was set.
                                        isDialogDone = true;
                                        break;
                                    case Selected.Skip:
                                        // Skip is reported as success, so the config is treated as
                                        // handled and unchecked.
                                        isTransfered = true;
                                        ObjMainWindow.UpdateUiStatus("");
                                        isDialogDone = true;
                                        break;
                                    case Selected.Rename:
                                    {
                                        // The typed name may include the extension, and everything
                                        // from its first occurrence onward is cut off. For
                                        // example, typing Tank2 followed by the extension gives
                                        // Tank2, and so does Tank2, the extension and further
                                        // text.
                                        var newFileName = overwriteError.RenameConfig;
                                        if (newFileName.Contains(Resources.hcfConfigEx))
                                        {
                                            var index = newFileName.IndexOf(Resources.hcfConfigEx, 0, StringComparison.Ordinal);
                                            newFileName = newFileName.Remove(index);
                                        }
                                        ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusTransferStarted, newFileName);
                                        // An empty name shows an error, clears the box and loops
                                        // back to the dialog.
                                        if (String.IsNullOrEmpty(newFileName))
                                        {
                                            ObjMainWindow.ShowUserMessage(CMA_LanguageResource.ConfigNameInvalidErrorMessage, CMA_LanguageResource.CopyConfiguration);
                                            overwriteError.TxtName.Text = "";
                                            overwriteError.IsOkPressed = false;
                                        }
                                        else
                                        {
                                            // If the new name also clashes, fileName takes that
                                            // name and the dialog reopens with a message naming
                                            // it. A later Overwrite then writes the source under
                                            // this name.
                                            if (ObjDevPlatform.DoesFileExist(newFileName + Resources.hcfConfigEx))
                                            {
                                                fileName = newFileName + Resources.hcfConfigEx;
                                                overwriteError.LblError.Content = string.Format(CMA_LanguageResource.ConfigExistsMessage, newFileName);
                                                overwriteError.TxtName.Text = "";
                                                overwriteError.IsOkPressed = false;
                                            }
                                            else
                                            {
                                                overwriteError.TxtName.Text = "";
                                                // This is the same guard as elsewhere, but it tests
                                                // filePath, which always holds the original source
                                                // path.
                                                if (!string.IsNullOrEmpty(filePath))
                                                {
                                                    if (!Directory.Exists(GetConfigurationDbPath()))
                                                    {
                                                        isTocFile = true;
                                                        return isTransfered;
                                                    }
                                                    if (!File.Exists(filePath))
                                                    {
                                                        invalidFile = true;
                                                        throw new Exception();
                                                    }
                                                }
                                                ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusTransferStarted, newFileName);
                                                // With a free name, the original source is staged,
                                                // renamed to the new name and then sent, so the PC
                                                // file keeps its own name.
                                                isTransfered = TransferFileToDevice(destConfigPath, fileName, true, newFileName + Resources.hcfConfigEx);
                                                isDialogDone = true;
                                            }
                                        }

                                        break;
                                    }
                                    default:
                                        // Any other option ends the dialog without a transfer and
                                        // leaves the result as it was.
                                        isDialogDone = true;
                                        break;
                                }//switch
                            }//while
                        }
                        else
                        {
                            // When there is no clash, the same folder and source checks run and
                            // the file is sent under its own name.
                            if (!Directory.Exists(GetConfigurationDbPath()))
                            {
                                isTocFile = true;
                                break;
                            }
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                if (!File.Exists(filePath))
                                {
                                    invalidFile = true;
                                    throw new Exception();
                                }
                            }
                            isTransfered = TransferFileToDevice(destConfigPath, fileName,false,string.Empty);
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure on one config is logged and sets the result to false, and the
                        // loop goes on with the next config.
                        _logger.Error("{0}", exception.Message + exception.StackTrace);
                        isTransfered = false;
                    }
                    finally
                    {
                        
                            // The message is shown even when the missing-file exception was
                            // absorbed inside the Overwrite or Rename branch.
                            if (invalidFile)
                            {
                                var invalidConfigError = string.Format(CMA_LanguageResource.ConfigNameInvalidErrorMessage, config.Name);
                                ObjMainWindow.ShowUserMessage(invalidConfigError, CMA_LanguageResource.CopyConfiguration);
                            }
                        // Unchecking marks the config as handled, whether it was sent, skipped or
                        // failed. The database case leaves it checked so the user can try again
                        // once the folder exists.
                        if (!isTocFile)
                        {
                            config.IsChecked = false;
                        }
                        else
                        {
                            // The message names the missing path, taken from
                            // ObjPcPlatform.PcDirPath.
                            string errorMsg = string.Format(CMA_LanguageResource.DatabaseLocationNotFoundMessage, GetConfigurationDbPath()) + "\n\n" +
                                    CMA_LanguageResource.DatabaseLocationErrorMessage;
                            ObjMainWindow.ShowUserMessage(errorMsg, CMA_LanguageResource.DatabaseLocationNotFound);
                        }
                        
                    }

                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The status is cleared on every exit, including the early returns from inside the
                // loop.
                ObjMainWindow.UpdateUiStatus("");
            }
            // Only the last config's outcome is returned.
            return isTransfered;
        }

        /// <summary>
        /// Moves the trex to pc.
        /// </summary>
        /// <param name="selectedConfigList">The selected configuration list.</param>
        /// <param name="selectedMemoryType">Type  of the selected memory.</param>
        /// <returns></returns>
        public bool MoveTrexToPc(IEnumerable<TreeViewModel> selectedConfigList, MemoryType selectedMemoryType)
        {
            // This mirrors MovePcToTrex in the other direction: the device file is staged and then
            // copied into the PC folder, with the same dialog handling for clashes.
            var isTransfered = false;
            bool isTocFile = false;
            OperationInterrupted = false;
            try
            {
                foreach (var config in selectedConfigList)
                {
                    try
                    {
                        // Here the interruption check sits inside the try, so the break still runs
                        // the per-item finally, and that unchecks the interrupted config.
                        if (OperationInterrupted)
                        {
                            OperationInterrupted = false;
                            break;
                        }
                        var fileName = config.Name + Resources.hcfConfigEx;
                        ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusTransferStarted,fileName);
                            // The size comes from the device, and the free space is measured on
                            // the drive that holds the PC folder.
                            var configSize = SelectedConfigsSize(config, false);
                            var availableSpace = GetAvailableSpaceOnHardDrive(GetConfigurationDbPath());
                            // The space lookup returns 0 for a missing folder. This existence
                            // check runs before the comparison, so a missing folder gives the
                            // database message rather than a space message.
                            if (!Directory.Exists(GetConfigurationDbPath()))
                            {
                                isTocFile = true;
                                break;
                            }
                            // The same rule applies as on the PC-to-device path: an equal size
                            // counts as too big, and the whole method returns false.
                            if (configSize >= availableSpace)
                            {
                                var message = CMA_LanguageResource.NotEnoughSpaceErrorMessage +"\n"+CMA_LanguageResource.SelectedConfigSize+configSize+
                                              "\n" +CMA_LanguageResource.AvailableDiskSpace+availableSpace;
                                ObjMainWindow.ShowUserMessage(message, CMA_LanguageResource.CopyConfiguration);
                                return false;
                            }

                            string source;
                            if (!string.IsNullOrEmpty(ObjPcPlatform.PcDirPath) && Directory.Exists(ObjPcPlatform.PcDirPath))
                            {
                                source = ObjPcPlatform.PcDirPath;
                            }
                            else
                            {
                                isTocFile = true;
                                break;
                            }
                            // A clash here means a file with this name already exists in the PC
                            // folder.
                            if (ObjPcPlatform.DoesFileExist(source,fileName))
                            {
                                var overwriteError = new CopyError();
                                overwriteError.LblError.Content = string.Format(CMA_LanguageResource.ConfigExistsMessage, config.Name);
                                var isDialogDone = false;
                                while (!isDialogDone)
                                {
                                    overwriteError.ShowDialog();
                                    if (overwriteError.IsOkPressed == false)
                                    {
                                        isTransfered = true;
                                        ObjMainWindow.UpdateUiStatus("");
                                        break;
                                    }
                                    string originalFileName = fileName;
                                    switch (overwriteError.UserOption)
                                    {
                                        case Selected.Overwrite:
                                            try
                                            {
                                                // A database folder removed while the dialog was
                                                // open ends the method, and the finally blocks show
                                                // the location message.
                                                if (!Directory.Exists(GetConfigurationDbPath()))
                                                {
                                                    isTocFile = true;
                                                    return isTransfered;
                                                }
                                                // When fileName still holds the config's own name,
                                                // the device file replaces the PC file of that name.
                                                // After a Rename that clashed, fileName holds the
                                                // other name, so the device file is fetched under
                                                // its own name and written over that other PC file.
                                                if (fileName == config.Name + Resources.hcfConfigEx)
                                                {
                                                    isTransfered = TransferFileToPc(source, fileName, false, string.Empty);
                                                }
                                                else
                                                {
                                                    isTransfered = TransferFileToPc(source, config.Name + Resources.hcfConfigEx, true, fileName);
                                                }
                                            }
                                            catch (UnauthorizedAccessException)
                                            {
                                                ObjMainWindow.ShowUserMessage(string.Format(CMA_LanguageResource.CopyOverwritePermissionErrorMessage, originalFileName, "\n\n"), CMA_LanguageResource.CopyConfiguration);
                                                // continue shows the dialog again after a permission
                                                // error rather than dropping the config.
                                                continue;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            // Other failures are absorbed by the empty catch
                                            // above, and the dialog ends with the result left as
                                            // it was.
                                            isDialogDone = true;
                                            break;
                                        case Selected.Skip:
                                            // Skip counts as success, so the config is unchecked.
                                            isTransfered = true;
                                            ObjMainWindow.UpdateUiStatus("");
                                            isDialogDone = true;
                                            break;
                                        case Selected.Rename:
                                            {
                                                // Everything from the first occurrence of the
                                                // extension onward is removed, so Tank2 plus the
                                                // extension becomes Tank2.
                                                var newFileName = overwriteError.RenameConfig;
                                                if (newFileName.Contains(Resources.hcfConfigEx))
                                                {
                                                    var index = newFileName.IndexOf(Resources.hcfConfigEx, 0,
                                                        StringComparison.Ordinal);
                                                    newFileName = newFileName.Remove(index);
                                                }
                                                ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusTransferStarted, newFileName);
                                                // An empty name is rejected, and the dialog is shown
                                                // again with a cleared box.
                                                if (String.IsNullOrEmpty(newFileName))
                                                {
                                                    ObjMainWindow.ShowUserMessage(CMA_LanguageResource.ConfigNameInvalidErrorMessage, CMA_LanguageResource.CopyConfiguration);
                                                    overwriteError.TxtName.Text = "";
                                                    overwriteError.IsOkPressed = false;
                                                }
                                                else
                                                {
                                                    // If the new name also exists on the PC, fileName
                                                    // takes it and the dialog asks again. A following
                                                    // Overwrite then replaces that PC file.
                                                    if (ObjPcPlatform.DoesFileExist(source, newFileName + Resources.hcfConfigEx))
                                                    {
                                                        fileName = newFileName + Resources.hcfConfigEx;
                                                        overwriteError.LblError.Content = string.Format(CMA_LanguageResource.ConfigExistsMessage,
                                                        newFileName);
                                                        overwriteError.TxtName.Text = "";
                                                        overwriteError.IsOkPressed = false;
                                                    }
                                                    else
                                                    {
                                                        overwriteError.TxtName.Text = "";
                                                        if (!Directory.Exists(GetConfigurationDbPath()))
                                                        {
                                                            isTocFile = true;
                                                            return isTransfered;
                                                        }
                                                        ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusTransferStarted, newFileName);
                                                        // fileName is reset to the device name, because the
                                                        // device file is always fetched under its original
                                                        // name and only the PC copy takes the new one.
                                                        fileName = config.Name + Resources.hcfConfigEx;
                                                        isTransfered = TransferFileToPc(source,fileName, true, newFileName + Resources.hcfConfigEx);
                                                        isDialogDone = true;
                                                    }
                                                    
                                                }
                                                break;
                                            }
                                        default:
                                            isDialogDone = true;
                                            break;
                                    }//switch
                                }//while
                            }
                            else
                            {
                                // When there is no clash, the file is fetched under its own name
                                // once the database folder is confirmed.
                                if (!Directory.Exists(GetConfigurationDbPath()))
                                {
                                    isTocFile = true;
                                    break;
                                }
                                isTransfered = TransferFileToPc(source, fileName, false, string.Empty);
                            }
                    }
                    catch (Exception exception)
                    {
                        // A failure on one config is logged, sets the result to false, and lets
                        // the loop go on.
                        _logger.Error("{0}", exception.Message + exception.StackTrace);
                        isTransfered = false;
                    }
                    finally
                    {
                        // As on the other path, the database case keeps the config checked and
                        // shows the missing path. Every other outcome unchecks it.
                        if (!isTocFile)
                        {
                            config.IsChecked = false;
                        }
                        else
                        {
                            string errorMsg = string.Format(CMA_LanguageResource.DatabaseLocationNotFoundMessage, GetConfigurationDbPath()) + "\n\n" +
                                    CMA_LanguageResource.DatabaseLocationErrorMessage;
                            ObjMainWindow.ShowUserMessage(errorMsg, CMA_LanguageResource.DatabaseLocationNotFound);
                        }

                    }
                }
            }
            finally
            {
                // The status is cleared on every exit, including the early returns.
                ObjMainWindow.UpdateUiStatus("");
            }
            // Only the last config's outcome is returned.
            return isTransfered;
        }

        /// <summary>
        /// Deletes the pc configs.
        /// </summary>
        /// <param name="deleteConfigs">The delete configs.</param>
        public void DeletePcConfigs(IEnumerable<TreeViewModel> deleteConfigs)
        {
            try
            {
                // A config is skipped without any message when the PC folder is unset or missing.
                foreach (var config in deleteConfigs)
                {
                    string fileName = config.Name + Resources.hcfConfigEx;
                    if (!string.IsNullOrEmpty(ObjPcPlatform.PcDirPath) && Directory.Exists(ObjPcPlatform.PcDirPath))
                    {
                        ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusDeleteStarted, fileName);
                        try
                        {
                            // The TOC entry is removed only when the file existed and the file
                            // manager reports a successful delete. A file already gone from disk
                            // therefore leaves its TOC entry in place.
                            if (File.Exists(Path.Combine(ObjPcPlatform.PcDirPath, fileName)) &&
                                ObjPcPlatform.GetFileManagerHandle().DeleteConfig(Path.Combine(ObjPcPlatform.PcDirPath, fileName)))
                            {
                                ObjPcPlatform.DeleteTocEntry(fileName);
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // A permission error is shown for that config and the loop continues.
                            // Other errors from the delete are discarded.
                            ObjMainWindow.ShowUserMessage(
                                string.Format(CMA_LanguageResource.DeletePermissionErrorMessage, config.Name, "\n\n"),
                                CMA_LanguageResource.DeleteConfiguration);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // This runs per config even on failure: uncheck the config,
                            // re-initialise the PC platform, then refresh the window's PC list.
                            // InitPcSide can end the process if the folder becomes inaccessible.
                            config.IsChecked = false;
                            InitPcSide();
                            ObjMainWindow.UpdatePcConfigs();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("{0}",ex.Message+ex.StackTrace);
            }
            finally
            {
                // The status is cleared whether the loop finished, stopped early or threw.
                ObjMainWindow.UpdateUiStatus("");
            }

        }

        /// <summary>
        /// Deletes the device configs.
        /// </summary>
        /// <param name="deleteConfigs">The delete configs.</param>
        public void DeleteDeviceConfigs(IEnumerable<TreeViewModel> deleteConfigs)
        {
            try
            {
                // The flag is cleared before the loop, so only a disconnect during the deletion
                // stops it.
                OperationInterrupted = false;
                foreach (var config in deleteConfigs)
                {
                    string fileName = config.Name + Resources.hcfConfigEx;
                    // Each deletion needs a live connection and no interruption. Otherwise the
                    // device list is refreshed once, the flag is reset, and the remaining configs
                    // are left alone.
                    if (ObjDevPlatform.IsDeviceConnected() && !OperationInterrupted)
                    {
                        ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusDeleteStarted, fileName);
                        // The device list is refreshed after every single deletion, so the window
                        // follows progress item by item. Configs are not unchecked on this path.
                        ObjDevPlatform.DeleteFile(fileName);
                        ObjMainWindow.UpdateDeviceConfigs();

                    }
                    else
                    {
                        ObjMainWindow.UpdateDeviceConfigs();
                        OperationInterrupted = false;
                        break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // The first exception ends the whole loop. It is logged, and no message is shown
                // to the user.
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            finally
            {
                ObjMainWindow.UpdateUiStatus("");
            }
        }

        #endregion
        /// <summary>
        /// Transfers the file to device.
        /// </summary>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="originalFileName">Name of the original file.</param>
        /// <param name="isRenameFile">if set to <c>true</c> [is rename file].</param>
        /// <param name="newfileName">New name of the new file.</param>
        /// <returns></returns>
        #region HelperMethods


        private bool TransferFileToDevice(string sourceFilePath, string originalFileName,bool isRenameFile,string newfileName)
        {
            // The file is staged from the encrypted PC copy, decrypted in place, optionally
            // renamed, sent to the device and deleted from staging, and then its TOC entry is
            // added on the device side.
            bool isFileTransfered = false;
            // Any %NAME% references in the resource path are replaced with their current
            // environment values to give the staging folder.
            string tocRepositoryPath = Environment.ExpandEnvironmentVariables(Resources.TocRepositoryPath);
            var originalFilePath = Path.Combine(tocRepositoryPath, originalFileName);
            try
            {
                // A leftover staged file is removed first, because File.Copy without overwrite
                // throws when the target exists.
                if (File.Exists(originalFilePath))
                {
                    File.Delete(originalFilePath);
                }
                // If the source file is missing, nothing is sent and the result stays false.
                if (File.Exists(sourceFilePath))
                {
                    File.Copy(sourceFilePath, originalFilePath);
                    // Decryption works on the staged copy, so the file in the PC folder stays
                    // encrypted.
                    ObjPcPlatform.GetFileManagerHandle().FileEncryption.DecryptFile(originalFilePath);
                    if (isRenameFile)
                    {
                        var tmpTrixFilePath = Path.Combine(tocRepositoryPath, newfileName);
                        // File.Move throws if the target already exists, so any leftover staged
                        // file with the new name is removed first.
                        if (File.Exists(tmpTrixFilePath))
                        {
                            File.Delete(tmpTrixFilePath);
                        }
                        File.Move(originalFilePath, tmpTrixFilePath);
                        originalFilePath = tmpTrixFilePath;
                    }
                    // The device receives whatever name the staged file has, which is the new name
                    // after a rename.
                    isFileTransfered = ObjDevPlatform.TransferFileToDevice(originalFilePath);
                    // The staged plain copy is deleted even when the device transfer fails. If an
                    // exception skips this line, the finally below removes it.
                    File.Delete(originalFilePath);
                    var sourceFileName = Path.GetFileName(sourceFilePath);
                    var sourceToc = ObjPcPlatform.GetTocEntry(sourceFileName);
                    if (sourceToc != null)
                    {
                        // The TOC entry is looked up under the PC source name and added to the
                        // device under the name the device received, or under its own name when
                        // null is passed.
                        isFileTransfered &= ObjDevPlatform.UpdateTocForAdd(sourceToc, isRenameFile ? newfileName : (originalFileName == sourceFileName ? null : originalFileName));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
                isFileTransfered = false;
            }
            finally
            {
                try
                {
                    // This removes the staged file when an exception skipped the delete above. A
                    // failure here is only logged, so the UI updates below still run.
                    if (File.Exists(originalFilePath))
                    {
                        File.Delete(originalFilePath);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("{0}", ex.Message + ex.StackTrace);
                }
                // On success the device list is read again and the window refreshed before the
                // status is cleared.
                if(isFileTransfered)
                {
                    ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusUpdatingTrexConfig);
                    ObjDevPlatform.GetConfigList();
                    ObjMainWindow.UpdateDeviceConfigs();
                }

                ObjMainWindow.UpdateUiStatus("");
            }
            return isFileTransfered;
        }

        /// <summary>
        /// Transfers the file to pc.
        /// </summary>
        /// <param name="destConfigPath">The destination configuration path.</param>
        /// <param name="originalFileName">Name of the original file.</param>
        /// <param name="isRenameFile">if set to <c>true</c> [is rename file].</param>
        /// <param name="newfileName">New name of the new file.</param>
        /// <returns>>status as a boolean.</returns>
        private bool TransferFileToPc(string destConfigPath, string originalFileName, bool isRenameFile, string newfileName)
        {
            // The staging slot is cleared, the device writes its file there, and the file is
            // copied into the PC folder. The staged copy is then removed, the PC copy encrypted,
            // and its TOC entry added to the PC TOC.
            bool isFileTransfered = false;
            string tocRepositoryPath = Environment.ExpandEnvironmentVariables(Resources.TocRepositoryPath);
            try
            {
                // A leftover staged file is removed so that the existence test after the device
                // call reflects only this transfer.
                if (File.Exists(Path.Combine(tocRepositoryPath, originalFileName)))
                {
                    File.Delete(Path.Combine(tocRepositoryPath, originalFileName));
                }
                // The device call's return value becomes the result. The copy below proceeds
                // whenever the staged file exists, even if that value is false.
                isFileTransfered = ObjDevPlatform.TransferFileToPc(originalFileName, tocRepositoryPath);
                if (File.Exists(Path.Combine(tocRepositoryPath, originalFileName)))
                {
                    // Without a rename, the old PC file is deleted first, because the plain
                    // File.Copy below does not overwrite. A rename instead copies with overwrite
                    // set, so an existing file with the new name is replaced.
                    if (!isRenameFile && File.Exists(Path.Combine(destConfigPath, originalFileName)))
                    {
                        File.Delete(Path.Combine(destConfigPath, originalFileName));
                    }
                    if (isRenameFile)
                    {
                        File.Copy(Path.Combine(tocRepositoryPath, originalFileName), Path.Combine(destConfigPath, newfileName), true);
                    }
                    else
                    {
                        File.Copy(Path.Combine(tocRepositoryPath, originalFileName), Path.Combine(destConfigPath, originalFileName));
                    }
                    // The staged plain copy is removed once the PC folder holds its own copy.
                    File.Delete(Path.Combine(tocRepositoryPath, originalFileName));
                    // The file now in the PC folder is encrypted under the name it was given,
                    // matching the decrypt step on the way to the device.
                    ObjPcPlatform.GetFileManagerHandle().FileEncryption.EncryptFile(Path.Combine(destConfigPath, isRenameFile ? newfileName : originalFileName));
                    // The TOC entry is looked up by the device name and stored on the PC under the
                    // new name, or under its own name when null is passed.
                    var sourceToc = ObjDevPlatform.GetTocEntry(originalFileName);
                    if (sourceToc != null)
                    {
                        ObjPcPlatform.GetFileManagerHandle().UpdateTocForAdd(sourceToc, isRenameFile ? newfileName : null);
                    }
                }
                else
                {
                    // A device call that left no staged file counts as failure, whatever it
                    // returned.
                    isFileTransfered = false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
                isFileTransfered = false;
            }
            finally
            {
                // A successful transfer re-initialises the PC side and refreshes the window's PC
                // list before the status is cleared.
                if (isFileTransfered)
                {
                    ObjMainWindow.UpdateUiStatus(CMA_LanguageResource.StatusUpdatingPcConfig);
                    InitPcSide();
                    ObjMainWindow.UpdatePcConfigs();
                }
                ObjMainWindow.UpdateUiStatus("");
            }
            return isFileTransfered;
        }
        /// <summary>
        /// Gets the configuration database path.
        /// </summary>
        /// <returns></returns>
        private string GetConfigurationDbPath()
        {
            // The database path is simply the PC platform's current folder, so it is only as
            // current as the last InitPcSide call.
            return ObjPcPlatform.PcDirPath;
        }

        /// <summary>
        /// Gets the device free memory size.
        /// </summary>
        /// <returns></returns>
        private ulong GetDeviceFreeMemorySize()
        {
            // 0 is also the result on error, and the callers' size check treats 0 as no room at
            // all.
            ulong size = 0;
            try
            {
                size = ObjDevPlatform.GetCommManagerHandle().GetAvailableMemorySize();
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            return size;
        }

        /// <summary>
        /// Selecteds the configs size.
        /// </summary>
        /// <param name="fileConfig">The file configuration.</param>
        /// <param name="isPcSide">if set to <c>true</c> [is pc side].</param>
        /// <returns></returns>
        private ulong SelectedConfigsSize(TreeViewModel fileConfig,bool isPcSide)
        {
            // Returns 0 for a null config or on any error. Callers compare this value against the
            // free space.
            ulong size = 0;
            if (fileConfig== null)
            {
                return size;
            }
            
            try
            {
                string filePath = fileConfig.Name + Resources.hcfConfigEx;
                if (!string.IsNullOrEmpty(filePath))
                {
                    if (isPcSide)
                    {
                        // The PC size is read from the settings-based path rather than from
                        // ObjPcPlatform.PcDirPath. FileInfo.Length throws for a missing file,
                        // which ends in the catches below with a size of 0.
                        var info = new FileInfo(Path.Combine(Settings.Default.PCDirectoryPath + Resources.PCDatabasePath, filePath));
                        size = Convert.ToUInt64(info.Length);
                    }
                    else
                    {
                        // The device side asks the device platform for the size of the same file
                        // name.
                        size=ObjDevPlatform.GetFileSize(filePath);
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            catch (ArgumentNullException ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            catch (Exception ex)
            {
                _logger.Error("{0}", ex.Message + ex.StackTrace);
            }
            return size;
        }

        /// <summary>
        /// Gets the available space on hard drive.
        /// </summary>
        /// <param name="dirPath">The dir path.</param>
        /// <returns></returns>
        private ulong GetAvailableSpaceOnHardDrive(string dirPath)
        {
            // The result is 0 when the folder does not exist or the drive query fails.
            ulong availableSpace = 0;
            if (Directory.Exists(dirPath))
            {
                try
                {
                    // For example, a folder on drive D gives D:\ as the root. DriveInfo then
                    // reports the space available to the current user, which can be lower than the
                    // drive's total free space when quotas apply.
                    string root = Directory.GetDirectoryRoot(dirPath);
                    if (!string.IsNullOrEmpty(root))
                    {
                        var drv = new DriveInfo(root);
                        availableSpace = Convert.ToUInt64(drv.AvailableFreeSpace);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    _logger.Error("{0}", ex.Message + ex.StackTrace);
                }
                catch (ArgumentException ex)
                {
                    _logger.Error("{0}", ex.Message + ex.StackTrace);
                }
                catch (Exception ex)
                {
                    _logger.Error("{0}", ex.Message + ex.StackTrace);
                }
            }
            return availableSpace;
        }

        #endregion "HelperMethods"
    }
}
