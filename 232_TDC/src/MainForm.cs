/*
 * Runs a support data collection on a BackgroundWorker that starts when the form loads. The worker
 * writes TDC.xml with environment and DCOM nodes, redirects command-line tool output into the
 * output folder, gathers security, event log, network, WMI and system info, copies log files and
 * folders, starts the device manager's threads and returns. A normal finish is not handled in
 * RunWorkerCompleted, which only reacts to cancel and error. Instead the device manager calls
 * CompletedTrexDataAsyncCalls, which packages the output with 7Za.exe through PackageFolder and
 * ZipO and then closes the form. Cancel requests from the link or the close box set
 * AlreadyTriedCancel, cancel the worker and stop child work. m_IsCloseForReal decides whether
 * FormClosing lets the form close and delete the working folder.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

using Microsoft.Win32;

using TDC.Common;
using TDC.Windows;
using TDC.DCOM;
using TDC.TREX;

namespace TDC
{
    /// <summary>
    /// Modal progress window that owns the whole collection run. It hands the shared logger and
    /// output folder to every collector, and it passes itself to the device manager so that manager
    /// can call back into CompletedTrexDataAsyncCalls.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// RSA public keys in the XML format that RSACryptoServiceProvider.FromXmlString reads;
        /// PackageFolder loads them one after another into a single provider before each Encrypt
        /// call.
        /// </summary>
        private const string PUBLIC_KEY_1 = "<RSAKeyValue><Modulus>2fk7a2SwjDV668bLfwWe4Zl1WrAw3ACrTuWYBU2MS8RD3bg6XnhDD0P0LKgq8hmKpdqOzQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const string PUBLIC_KEY_2 = "<RSAKeyValue><Modulus>yhrWM4dB+uEaEqSLZ5q9zLx0l4FZaJbzfQX3T0Hc4k0exQo/zq/GIcjulgTpVUPZ3ZcaPw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const string PUB_3 = "<RSAKeyValue><Modulus>zk4eh92FC1JPeTmUl6HJsWGIMj2DcVMccQ5Jz46PF4tIrpjKo4b6A3qemj/Ci4pK+RFhiQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const string PRIV_3 = "<RSAKeyValue>PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>";

        /// <summary>
        /// Folder every collector writes into; ZipO takes its parent directory as the folder to
        /// archive, so the path must contain a directory separator.
        /// </summary>
        private string m_OutputDir;
        private string m_DomainName;
        /// <summary>
        /// Path returned by Helper.LaunchSecedit for the local security export step.
        /// </summary>
        private string m_SeceditOutFile;
        /// <summary>
        /// Set just before MsInfo starts, so KillProcs only reads m_MsInfo.ProcId once that object
        /// exists.
        /// </summary>
        private bool m_IsCollectingMSInfo;
        /// <summary>
        /// Gate read by MainForm_FormClosing: false turns a close request into a cancel request
        /// while work runs; true lets the form close and deletes Program.TDCFolder.
        /// </summary>
        private bool m_IsCloseForReal;
        /// <summary>
        /// When true, progress text goes to label1 and lblProgress is cleared; see
        /// bgWorker_ProgressChanged.
        /// </summary>
        private bool m_IsCreateingEZipFile;

        private EventLogs m_EventLogs;
        private IO m_IO;
        private MsInfo m_MsInfo;
        private Networking m_Networking;
        private LogManager m_Logger;
        /// <summary>
        /// Writer for TDC.xml, created, filled and closed within bgWorker_DoWork; LogEnvironment
        /// writes into it while the root element is open.
        /// </summary>
        private XmlWriter m_XWriter;
        /// <summary>
        /// Created near the end of bgWorker_DoWork and null before that, so KillProcs and
        /// FormClosing check for null before reading BGRunning.
        /// </summary>
        private TrexDeviceManager m_trexDeviceManager;

        public Object Locker;
        /// <summary>
        /// Set when the user confirms a cancel; CompletedTrexDataAsyncCalls reads it to choose
        /// between packaging output and closing without output.
        /// </summary>
        public bool AlreadyTriedCancel { get; set; }

		/// <summary>
		/// Set this to true, and it will close the form and application.
		/// Generally, since this form is modal and runs atop other forms,
		/// you will want to have control of closing this form when other 
		/// forms are visible.
		/// </summary>
		public bool CloseMainForm
		{
			// Writes straight into m_IsCloseForReal, the same flag the completion paths set before
			// calling Close.
			set { this.m_IsCloseForReal = value; }
		}

        /// <summary>
        /// Keeps the output folder and logger that all later steps share; collection itself does
        /// not begin until MainForm_Load starts the worker.
        /// </summary>
        public MainForm(string outputDir, LogManager log)
        {
            InitializeComponent();
            this.Locker = new Object();
            this.m_IsCollectingMSInfo = false;
            this.m_IsCloseForReal = false;
            this.m_IsCreateingEZipFile = false;
            this.m_DomainName = Environment.MachineName;
            this.m_OutputDir = outputDir;
            this.m_Logger = log;

            Version ver = Program.m_Version;
            string verStr = "v" + ver.Major + "." + ver.Minor + "." + ver.Build;
            this.Text = this.Text + " " + verStr;
            // The designer creates the link disabled; enabling it here lets the user cancel as
            // soon as the form is up.
            this.llCancel.Enabled = true;
            this.AlreadyTriedCancel = false;
        }

        #region Data Export methods

        /// <summary>
        /// Reads the volume serial number of the current drive by running cmd's vol command hidden
        /// and parsing its redirected standard output.
        /// </summary>
        private string GetSerialNum() {
            
            //C:\Windows\system32>vol
            //Volume in drive C is OS
            //Volume Serial Number is D40F-C3E7

            //C:\Windows\system32>

            string serialNum = "";
  
            Process prc = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.FileName = "cmd.exe";
            psi.Arguments = "/C vol"; 
            prc.StartInfo = psi; 
            prc.Start();

            // Output is read to the end before WaitForExit, so the child cannot block on a full
            // redirected pipe while this thread waits for it to exit.
            string output = prc.StandardOutput.ReadToEnd();
            prc.WaitForExit();

            // Starts just past the last "Serial Number is " marker and copies characters up to the
            // next whitespace, so a line ending "is 1A2B-3C4D" followed by a newline yields
            // "1A2B-3C4D".
            int index = output.LastIndexOf("Serial Number is ") + "Serial Number is ".Length;
            while(!Char.IsWhiteSpace(output[index]) && index < output.Length) {
                serialNum += output[index++];
            }

            m_Logger.Debug("Disk serial number: " + serialNum);
            return serialNum;
      }

        /// <summary>
        /// Writes one EnvironmentInfo element with ten children into the open TDC.xml root and logs
        /// each value as it goes. Each assignment inside a log call lets the single data variable
        /// feed both the log line and the matching XML element.
        /// </summary>
        private void LogEnvironment()
        {
            m_Logger.Debug("Entered LogEnvironment");

            m_XWriter.WriteStartElement("EnvironmentInfo");
            string data;

            m_Logger.Info("Disk Serial Number: " + (data = GetSerialNum()));
            m_XWriter.WriteElementString("DiskSerialNumber", data);

            // Full four-part assembly version, unlike the three-part one shown in the window
            // title.
            m_Logger.Info("TDC version: " + (data = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            m_XWriter.WriteElementString("TDCVersion", data);

            m_Logger.Info("OS info: " + (data = Environment.OSVersion.VersionString));
            m_XWriter.WriteElementString("OSInfo", data);

            m_Logger.Info("Current directory: " + (data = Environment.CurrentDirectory));
            m_XWriter.WriteElementString("CurrentDirectory", data);

            m_Logger.Info("Machine name: " + (data = Environment.MachineName));
            m_XWriter.WriteElementString("MachineName", data);

            m_Logger.Info("Domain name: " + (data = Helper.GetDomainName()));
            m_XWriter.WriteElementString("DomainName", data);

            m_Logger.Info("Is DC: " + (data = Helper.IsDomainController().ToString()));
            m_XWriter.WriteElementString("IsDC", data);

            m_Logger.Info("Logical processor count: " + (data = Environment.ProcessorCount.ToString()));
            m_XWriter.WriteElementString("LogicalProcessorCount", data);

            m_Logger.Info("User info: " + (data = Environment.UserDomainName + "\\" + Environment.UserName));
            m_XWriter.WriteElementString("UserInfo", data);

            m_Logger.Info("CLR version: " + (data = Environment.Version.ToString()));
            m_XWriter.WriteElementString("CLRVersion", data);

            m_XWriter.WriteEndElement();
            // Flushed so the environment element reaches the file before the DCOM manager adds to
            // the same writer.
            m_XWriter.Flush();
        }

		/// <summary>
		/// Spawns a separate process to run a command with optional arguments. 
		/// This method will also redirect the output of the command to a file.
		/// </summary>
		/// <param name="exeName">The command to execute</param>
		/// <param name="arg">The command arguments. These should enclosed in quotes (" or ') if
		/// the arguments have spaces in them and should not be surrounded with quotes.</param>
		/// <param name="filename">the file to redirect output to</param>
        private void Export(string exeName, string arg, string filename)
        {
            m_Logger.Debug("arg: " + arg);
            m_Logger.Debug("filename: " + filename);
            m_Logger.Debug(Path.Combine(m_OutputDir, filename));

            // REG EXPORT takes its destination file as an argument, so only other commands get "
            // >" to redirect stdout. For example, "Netstat -ano" becomes /C Netstat -ano >
            // "<output>\Netstat.txt".
            if (arg.IndexOf("REG EXPORT") == -1)
            {
                arg += " >";
            }
            try
            {
                Process prc = new Process();
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.FileName = exeName;
                // The target is always quoted, so paths with spaces work, and names such as
                // "W\\file.txt" resolve under m_OutputDir. Such a subfolder must already exist
                // because cmd redirection does not create folders.
                string fullArgument = "/C " + arg + " \"" + Path.Combine(m_OutputDir, filename) + "\"";
                m_Logger.Debug("Argument: " + fullArgument);
                psi.Arguments = fullArgument;
                prc.StartInfo = psi;
                prc.Start();
                // Waiting here makes the exports run strictly one after another on the worker
                // thread, so a cancel is noticed only between them.
                prc.WaitForExit();
            }
            catch (Exception ex)
            {
                // A failure to start a tool is logged and swallowed, so the remaining steps still
                // run.
                m_Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Copies each file in directory that matches the wildcard ext into the root of
        /// m_OutputDir. The first copy is kept when two sources share a name, a missing directory
        /// is logged and skipped, and other IO errors reach the caller.
        /// </summary>
        private void FilePatternExport(string directory, string ext)
        {
            try
            {
                string[] files = Directory.GetFiles(directory, ext);
                foreach (string file in files)
                {
                    string newFile = Path.Combine(m_OutputDir, Path.GetFileName(file));
                    // Existing targets are left alone, so the overwrite flag on File.Copy only
                    // matters if a file appears between this check and the copy.
                    if (!File.Exists(newFile))
                    {
                        File.Copy(file, newFile, true);                        
                    }
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                m_Logger.Error(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Runs on the BackgroundWorker thread in a fixed order, polling CancellationPending before
        /// nearly every step. A pending cancel calls CancelOps and returns, so RunWorkerCompleted
        /// sees Cancelled. Every ReportProgress call passes 0 as the percent; only the UserState
        /// text is shown.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.m_Logger.Debug("Entered bgWorker DoWork");

                // Created first because the file and folder copies near the end of the run use it.
                this.m_IO = new IO(this.m_Logger, this.m_OutputDir);

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }

              //////////////////////////////
              // generate TDC.xml file
              //

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                this.m_Logger.Info("Started generating TDC.xml");
                // TDC.xml goes directly into the root of the output folder.
                this.m_XWriter = XmlWriter.Create(this.m_OutputDir + "\\TDC.xml", settings);
                this.m_XWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                // The TDC root stays open while LogEnvironment and the DCOM manager add their
                // children, and it is closed right after.
                this.m_XWriter.WriteStartElement("TDC");

                this.m_Logger.Info("Started getting local environment info for TDC.xml");
                this.bgWorker.ReportProgress(0, "Local environment info...");
                LogEnvironment();
                this.m_Logger.Info("Finished logging environment info.");

                this.m_Logger.Info("Started writing <DCOM> node in TDC.xml");
                this.bgWorker.ReportProgress(0, "DCOM security info...");

                DcomManager dcomManager = new DcomManager(this.m_Logger, this.m_OutputDir);
                dcomManager.AddDcomNodeInXml(m_XWriter);
                this.m_Logger.Info("Finished writing <DCOM> node in TDC.xml");

                this.m_XWriter.WriteEndElement();
                this.m_XWriter.Flush();
                // Closing the writer here completes the XML before any external tool runs, so a
                // later cancel still leaves a finished file.
                this.m_XWriter.Close();
                this.m_Logger.Info("Finished generating TDC.xml");

              //////////////////////////////
              // grab system info
              //
                this.m_Logger.Info("Started exporting system info.");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.bgWorker.ReportProgress(0, "Tasklist and System info...");
                
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "Tasklist /V /FO CSV", "Tasklist_V.csv");
                
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "Tasklist /M /FO CSV", "Tasklist_M.csv");
                
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "Tasklist /SVC /FO CSV", "Tasklist_SVC.csv");
                
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "SystemInfo /FO CSV", "SystemInfo.csv");
                this.m_Logger.Info("Finished exporting system info.");


              //////////////////////////////
              // grab Windows Local Security
              //
                this.m_Logger.Info("Started collecting Windows local security info.");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.bgWorker.ReportProgress(0, "Windows local security info...");

                // The returned path is kept in m_SeceditOutFile.
                this.m_SeceditOutFile = Helper.LaunchSecedit(this.m_Logger, this.m_OutputDir);

                this.m_Logger.Info("Finished collecting Windows local security info.");

              //////////////////////////////
              // grab event logs
              //

                this.m_Logger.Info("Started collecting Windows event logs.");

                this.m_EventLogs = new EventLogs(this.m_Logger, this.m_OutputDir);

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.bgWorker.ReportProgress(0, "Windows event logs...");

                // Event log export runs synchronously; a cancel requested during it is seen only
                // at the next check.
                this.m_EventLogs.GetEventLogs();
                this.m_Logger.Info("Finished collecting Windows event logs.");


              /////////////////////////////
              // grab networking + firewall info
              //
                
                this.m_Logger.Info("Started collecting Windows networking info.");

                this.m_Networking = new Networking(this.m_Logger, this.m_OutputDir);

                if (this.bgWorker.CancellationPending) { CancelOps(e);  return; }
                this.bgWorker.ReportProgress(0, "Network configuration info...");
                this.m_Networking.GetIPConfig();

                if (this.bgWorker.CancellationPending) { CancelOps(e);  return; }
                this.bgWorker.ReportProgress(0, "Netstat...");
                Export("cmd.exe", "Netstat -ano", "Netstat.txt");

                if (this.bgWorker.CancellationPending) { CancelOps(e);  return; }
                this.bgWorker.ReportProgress(0, "Firewall Info...");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "netsh advfirewall firewall show rule name=all direction=in verbose", "firewall_in.txt");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "netsh advfirewall firewall show rule name=all direction=out verbose", "firewall_out.txt");

              // the firewall config is legacy for backwards compatibility with
              // machines that don't come with advfirewall (like XP)
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "netsh firewall show config verbose=enable", "firewall_config.txt");

                this.m_Logger.Info("Finished collecting Windows networking info.");


              /////////////////////////////
              // grab WMI queries
              //
                
                this.m_Logger.Info("Started exporting WMI query results.");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.bgWorker.ReportProgress(0, "WMI Queries...");

                // The W subfolder must exist before the wmic exports below, whose output paths
                // point into it.
                if (!Directory.Exists(Path.Combine(m_OutputDir, "W")))
                {
                    Directory.CreateDirectory(Path.Combine(m_OutputDir, "W"));
                }

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "wmic product get", "W\\Installed_Programs_List.txt");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                Export("cmd.exe", "wmic qfe get", "W\\Microsoft_Updates_Patches.txt");

                this.m_Logger.Info("Finished exporting WMI query results.");
        


              /////////////////////////////
              // grab Microsoft System Information
              //

                this.m_Logger.Info("Started collecting MS Info.");

                this.m_MsInfo = new MsInfo(this.m_Logger, this.m_OutputDir);

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                // Set before GetMSInfo32 starts, so a cancel during this long step lets KillProcs
                // kill the MsInfo process by its id.
                this.m_IsCollectingMSInfo = true;
                this.bgWorker.ReportProgress(0, "MS info.  This may take several minutes, please wait...");
                this.m_MsInfo.GetMSInfo32();

                this.m_Logger.Info("Finished collecting MS Info.");

              //////////////////////////////
              // grab upgrade studio log
              //
                this.m_Logger.Info("Started collecting Upgrade Studio logs...");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.bgWorker.ReportProgress(0, "Upgrade Studio logs...");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                // Source paths contain %ProgramFiles%-style variables written as literal text. A
                // cancel check separates every copy so a cancel can land between any two of them.
                this.m_IO.GetFiles(@"%ProgramFiles%\Velledex\PlatformCommunications", "*.log", @"ProgramFiles\Velledex\PlatformCommunications");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"%ProgramFiles(x86)%\Velledex\PlatformCommunications", "*.log", @"ProgramFiles(x86)\Velledex\PlatformCommunications");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"%windir%", "CSIUSBDrivers.log", "Windows");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"%windir%", "DPINST.log", "Windows");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFilesFromAllUsers(@"C:\Users", @"AppData\Local\Temp", @"Upgrade_Studio*.*");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"%ProgramFiles(x86)%\Velledex\Upgrade Studio", "UpgradeStudio.exe.config", @"ProgramFiles(x86)\Velledex\Upgrade Studio");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"C:\ProgramData\Velledex Process Management\PlatcommService", "*.db", @"ProgramData\Velledex Process Management\PlatcommService");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"C:\ProgramData\Velledex Process Management\LDT", "*.db", @"ProgramData\Velledex Process Management\LDT");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"%ProgramFiles(x86)%\Velledex\PlatformCommunications", "*.config", @"ProgramFiles(x86)\Velledex\PlatformCommunications");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFiles(@"%ProgramFiles(x86)%\Selrelor\Inspection Rounds", "InspectionRoundsService.log", @"ProgramFiles(x86)\Selrelor\Inspection Rounds");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                // GetFolder takes a source folder and a relative destination; the Logs and Storage
                // calls below share one destination parent.
                this.m_IO.GetFolder(@"C:\ProgramData\Velledex Process Management\UpdateService\Contents", @"ProgramData\Velledex Process Management\UpdateService");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolder(@"C:\ProgramData\Velledex Process Management\UpgradeStudio\Logs", @"ProgramData\Velledex Process Management\UpgradeStudio");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolder(@"C:\ProgramData\Velledex Process Management\UpgradeStudio\Storage", @"ProgramData\Velledex Process Management\UpgradeStudio");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolder(@"C:\ProgramData\Velledex Process Management\DistributionCenterTool\Logs", @"ProgramData\Velledex Process Management\DistributionCenterTool");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolder(@"C:\ProgramData\Selrelor\InspectionRounds", @"ProgramData\Selrelor");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolder(@"C:\Program Files (x86)\Selrelor\Inspection Rounds\WebSite\logs", @"ProgramFiles(x86)\Selrelor\Inspection Rounds\WebSite");

                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolderFromAllUsers(@"C:\Users", @"AppData\Roaming\UpgradeStudio");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.m_IO.GetFolderFromAllUsers(@"C:\Users", @"AppData\Roaming\DistributionCenterTool\Logs");

            /////////////////////////////
            // get TREX data and event logs
            //

                this.m_Logger.Info("Started collecting TREX data.");
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                this.bgWorker.ReportProgress(0, "TREX data...");

                // The form passes itself so the manager can call CompletedTrexDataAsyncCalls when
                // its threads finish.
                this.m_trexDeviceManager = new TrexDeviceManager(this, this.m_Logger, this.m_OutputDir);
                if (this.bgWorker.CancellationPending) { CancelOps(e); return; }
                // The method returns with these threads still running. RunWorkerCompleted then
                // fires with neither Cancelled nor Error and does nothing, which leaves packaging
                // to the callback.
                this.m_trexDeviceManager.InitializeThreads();
                
             // there's lots of background operation processing, so the main thread returns.  See bgWorker_RunWorkerCompleted().

            }
            catch (Exception ex)
            {
				// let the main thread deal with the error
                throw ex;
            }
        }

        #region Zip Distribution files
        /// <summary>
        /// Builds the output in two archiver passes. It first writes two marker files with
        /// RSA-encrypted names: the .ldy2 name holds the encrypted password description from GenP,
        /// and the .ldy3 name holds the encrypted text "TDC". It then runs 7Za.exe to create a
        /// timestamped zip in Program.TDCOutputFolder, closes and copies the log, deletes it, and
        /// hands the zip path and GenP password to ZipO.
        /// </summary>
        private void PackageFolder(){

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(PUBLIC_KEY_1);

            string postxor = "";
            // preZipPass is the password later given to ZipO; postxor receives the description
            // string that only goes into the encrypted marker file name.
            string preZipPass = GenP(out postxor);

            // Loading a key replaces the provider's current key, so the description is encrypted
            // with PUBLIC_KEY_2.
            rsa.FromXmlString(PUBLIC_KEY_2);
            postxor = Helper.Encrypt(rsa, postxor, m_Logger);

            string myfile = Path.Combine(m_OutputDir, postxor + ".ldy2");
            
            m_Logger.Info("Compressing output folder");
            m_Logger.Info(postxor + ".ldy2");
            WriteEmptyFile(myfile);
            m_Logger.Debug("Wrote ldy2");

            // Replaces the key again, so the ".ldy3" name is encrypted with PUB_3.
            rsa.FromXmlString(PUB_3);
            string postxor3 = Helper.Encrypt(rsa, "TDC", m_Logger);

            myfile = Path.Combine(m_OutputDir, postxor3 + ".ldy3");
            WriteEmptyFile(myfile);
            m_Logger.Info(postxor3 + ".ldy3");
          
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            psi.ErrorDialog = false;
            psi.FileName = Path.Combine(Program.ExecutingFolder, "7Za.exe");
            string newLogLoc = m_Logger.LogFile;
            // The setting is decoded by Helper.Decrypt64 into a format string. Cutting at the last
            // '-' drops everything from that point on, so only {0} (the zip path) and {1} (the
            // exclude pattern) are filled here, while ZipO fills {2} too.
            string zipComm = Helper.Decrypt64(ConfigurationManager.AppSettings["7zip"]);
            zipComm = zipComm.Substring(0, zipComm.LastIndexOf('-'));
            // The name is "TDC_" followed by day, month, year, an underscore, then hours, minutes,
            // seconds and four fractional-second digits, so runs in the same second still get
            // different names.
            string zipFilePath = Path.Combine(Program.TDCOutputFolder, "TDC" + DateTime.Now.ToString("_ddMMyyyy_HHmmssffff") + ".zip");
            string newLog = createLogFolders();

            // On Windows Path.Combine("O", "0") is "O\0", so "C:\T\Log\O\0" becomes the wildcard
            // "C:\T\Log\*".
            string exclude = newLog.Replace(Path.Combine("O", "0"), "*");

            psi.Arguments = string.Format(zipComm, zipFilePath, exclude);

            m_Logger.Debug("7zip exe: " + psi.FileName);
            m_Logger.Debug("7zip args: " + psi.Arguments);

            // The location is recorded and the logger closed before the copy below, so TDC.log is
            // no longer being written when it is duplicated.
            saveOutputLocation(zipFilePath);
            m_Logger.Close();

            // Copies the log from Program.TDCFolder\O\0 into the new Log\O\0 folder, overwriting
            // an earlier copy.
            File.Copy(Path.Combine(Program.TDCFolder, "O\\0\\TDC.log"), Path.Combine(newLog, "TDC.log"), true);

            Process prc = new Process() { StartInfo = psi };
            prc.Start();
            prc.WaitForExit();

            // DeleteLog runs only after the archiver has exited.
            m_Logger.DeleteLog();            
            
            ZipO(zipFilePath, preZipPass);             
		}

        /// <summary>
        /// Runs 7Za.exe a second time with the full decoded command format, filling {0} with the
        /// zip path, {1} with the parent of m_OutputDir and {2} with the password. It then deletes
        /// Program.TDCFolder and tells the user where the zip is.
        /// </summary>
        private void ZipO(string zip, string pass)
        {
            string pswd = pass;            

            string zipfilename = zip;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = Path.Combine(Program.ExecutingFolder, "7Za.exe");

            // This is the parent of m_OutputDir, so m_OutputDir must contain a directory separator.
            // For example, "C:\A\B" gives "C:\A".
            string zipDir = m_OutputDir.Substring(0, m_OutputDir.LastIndexOf(Path.DirectorySeparatorChar));

            // Unlike PackageFolder, the string is not cut at its last '-' here, so its final part
            // receives the password.
            string zipComm = Helper.Decrypt64(ConfigurationManager.AppSettings["7zip"]);
            psi.Arguments = string.Format(zipComm, zipfilename, zipDir, pswd);

            Process prc = new Process() { StartInfo = psi };
            prc.Start();
            prc.WaitForExit();

            sw.Stop();

            // The folder is deleted only after the archiver exits; FormClosing runs the same
            // delete again once m_IsCloseForReal is set.
            Helper.DeleteFolder(Program.TDCFolder, true);

            MessageBox.Show(this, "The zip file is in:\n\n" + zipfilename, "TREX Data Collector", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Creates or overwrites the file at location with one line holding the current local time;
        /// PackageFolder relies on the file name, not on the content.
        /// </summary>
        private void WriteEmptyFile(string location)
        {
            StreamWriter sw = new StreamWriter(location);
            sw.WriteLine(DateTime.Now);
            sw.Flush();
            sw.Close();
        }
        #endregion

        /// <summary>
        /// Returns the archive password and reports through passRT a description of how it was cut
        /// from a fresh GUID. The password is two random capitals, len GUID characters read right
        /// or left from a random start with wraparound, then two more capitals.
        /// </summary>
        private string GenP(out string passRT)
        {
            passRT = string.Empty;
            // The "N" format gives 32 hex digits with no dashes, so valid indices run from 0 to
            // 31.
            string guid = Guid.NewGuid().ToString("N");
            int minLen = 4, maxLen = 8;

            int len = minLen;
            int start = 0;
            int lr = 1;

            string sbegin = string.Empty;
            string mid = string.Empty;
            string send = string.Empty;

            RNGCryptoServiceProvider r = new RNGCryptoServiceProvider();
            // Upper bounds are exclusive: len is 4 to 8, start is 0 to 31, and lr is 1 (read
            // rightwards) or 2 (read leftwards).
            len = NextRandom(r, minLen, maxLen + 1);
            start = NextRandom(r, 0, guid.Length);
            lr = NextRandom(r, 1, 3);

            // The exclusive bound 90 gives letters 'A' through 'Y'.
            sbegin += ((char)NextRandom(r, 65, 90)).ToString();
            sbegin += ((char)NextRandom(r, 65, 90)).ToString();

            send += ((char)NextRandom(r, 65, 90)).ToString();
            send += ((char)NextRandom(r, 65, 90)).ToString();

            if (1 == lr)
            {
                // A rightward read wraps to the front: start 30 and len 5 take indices 30 and 31,
                // then 0, 1 and 2 through the loop below.
                if ( (start + len) <= guid.Length)
                {
                    mid = guid.Substring(start, len);                    
                }
                else
                {
                    mid = guid.Substring(start);

                    for (int i = 0; i < (len - (guid.Length - start)); i++)
                        mid += guid[i];
                    
                }
            }
            else
            {
                // A leftward read wraps to the end: start 2 and len 5 take 2, 1, 0, then 31 and
                // 30, because the second loop stops above 32-(5-2)=29.
                if ((start - len) < 0)
                {
                    for (int i = start; i >= 0; i--)
                        mid += guid[i];
                    
                    for (int i = guid.Length - 1; i > (guid.Length - (len - start)); i--)
                        mid += guid[i];
                }
                else
                {
                    // No wrap needed: start 10 and len 5 take indices 10, 9, 8, 7 and 6.
                    for (int i = start; i > (start - len); i--)
                        mid += guid[i];
                }
            }

            // The description is the prefix letters, the GUID with an apostrophe inserted before
            // the start index for "rt" or after it for "lt", the suffix letters, then ".rt" or
            // ".lt" and len. Example: "AB" + guid + "CD.rt5".
            passRT = string.Format("{0}{1}{2}.{3}{4}", sbegin, guid.Insert(((lr == 1) ? start : (start + 1)), "'"),  send, (lr == 1) ? "rt" : "lt", len.ToString());

            // The password is len+4 characters, so 8 to 12.
            return sbegin + mid + send;
        }

        /// <summary>
        /// Maps four random bytes into [minValue, maxValue) by modulo: min 4 and max 9 give
        /// value%5+4, which is 4 to 8. maxValue must exceed minValue, because an equal pair makes
        /// the modulus zero and the division throws.
        /// </summary>
        private static int NextRandom(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            uint value = BitConverter.ToUInt32(buffer, 0);
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }
        
        #region Progress and Completion
        /// <summary>
        /// Called from DoWork just before it returns. Setting e.Cancel makes RunWorkerCompleted see
        /// Cancelled, show the cancel message and close the form.
        /// </summary>
        private void CancelOps(DoWorkEventArgs e)
        {
            this.m_Logger.Warning("Cancelling processes and closing log file...");
            this.m_Logger.Close();
  
            e.Cancel = true;
            // if the user clicks "cancel" then handle the rest of the cancel calls in the bgWorker_RunWorkerComplete()
        }

        /// <summary>
        /// Child Background Worker Tasks can send info to the UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only the UserState text is used; the percent is ignored and a null state changes
            // nothing.
            if (e.UserState != null)
            {
                if (this.m_IsCreateingEZipFile)
                {
                    this.label1.Text = e.UserState.ToString();
                    this.lblProgress.Text = string.Empty;
                }
                else
                {
                    this.lblProgress.Text = e.UserState.ToString();
                }
            }
        }
     
        /// <summary>
        /// The main thread dictates when data collection has completed.  Depending on how much of the operations
        /// the background threads complete (including any TREX specific data collections), the background threads
        /// finish and are ready to create the zip file.
        /// 
        /// If we're triggering cancel, and any background tasks are completing, Control.Invoke() commands are sent
        /// to this main thread which writes to the label.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread and handles only cancel and error; a normal finish does
            // nothing here because device threads may still be running.
            if (e.Cancelled)
            {                
                MessageBox.Show(this, "The data collection process was cancelled!", "TREX Data Collection Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Setting the flag before Close lets FormClosing close the form and delete the
                // working folder instead of asking again.
                this.m_IsCloseForReal = true;
                this.Close();
            }
            else if (e.Error != null)
            {
                this.m_Logger.Error(e.Error.Message);
                this.m_Logger.Error(e.Error.StackTrace);
                // GetBaseException shows the innermost exception of a wrapped chain, along with a
                // pointer to the log file.
                MessageBox.Show(this, "Error occurred during data collection!" + Environment.NewLine +
                    e.Error.GetBaseException().ToString() + Environment.NewLine +
                    Environment.NewLine + "Please see " + this.m_Logger.LogFile + " for more info.",
                    "TREX Data Collection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.m_IsCloseForReal = true;
                this.Close();
            }
        }
        #endregion

        #region Form Events
        private void llCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // On Yes, the worker is asked to stop, the link is disabled so the cancel runs once,
            // and running child work is stopped.
            if (DialogResult.Yes == MessageBox.Show(this, "Collecting data is still in progress." +  Environment.NewLine + "If cancelled, TDC will need to be rerun in order to generate an output." + Environment.NewLine + "Are you sure you want to cancel the progress?", "TREX Data Collection In Progress", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
            {
                this.AlreadyTriedCancel = true;
                this.bgWorker.CancelAsync();
                this.llCancel.Enabled = false;
                KillProcs();                
           }
        }

        /// <summary>
        /// Kills the MsInfo process directly once its step has begun, and asks the device threads
        /// to stop through TryCancel while BGRunning is true.
        /// </summary>
        private void KillProcs()
        {
            if (this.m_IsCollectingMSInfo)
            {
                KillProc(this.m_MsInfo.ProcId);
            }
            if (this.m_trexDeviceManager != null && this.m_trexDeviceManager.BGRunning)
            { 
                this.m_trexDeviceManager.TryCancel();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Collection starts as soon as the form loads.
            this.bgWorker.RunWorkerAsync();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// if this form's CloseMainForm variable was set to false, then the user clicked cancel in one of the child form/wizard

            if (!this.m_IsCloseForReal)
            {
                // While the worker or device threads run, the close is refused. A request during
                // cancellation only shows a wait message; otherwise the user is asked to cancel,
                // with the same steps as the cancel link.
                if (this.bgWorker.IsBusy || (this.m_trexDeviceManager != null && this.m_trexDeviceManager.BGRunning))
                {
                    e.Cancel = true;
                    if (this.bgWorker.CancellationPending)
                    {
                        MessageBox.Show(this, "Cancellation in progress, please wait...", "TREX Data Collection Cancellation In Progress", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (DialogResult.Yes == MessageBox.Show(this, "Collecting data is still in progress." + Environment.NewLine + "If cancelled, TDC will need to be rerun in order to generate an output." + Environment.NewLine + "Are you sure you want to cancel the progress?", "TREX Data Collection In Progress", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        this.AlreadyTriedCancel = true;
                        this.bgWorker.CancelAsync();
                        this.llCancel.Enabled = false;
                        KillProcs();
                     }
                }
            }

            else
            {                
                // Only a real close deletes Program.TDCFolder; a close with the flag false and
                // nothing running leaves the folder in place.
                Helper.DeleteFolder(Program.TDCFolder, true);
            }
        }

        /// <summary>
        /// GetProcessById throws if the process has already exited, and Kill can throw too; both
        /// are swallowed, so a finished process counts as stopped.
        /// </summary>
        private void KillProc(int procId)
        {
            try
            {
                Process proc = Process.GetProcessById(procId);
                if (proc != null)
                {
                    proc.Kill();
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Creates TDCFolder\Log, then O, then 0, one level at a time, and returns the deepest
        /// path, for example "&lt;TDCFolder&gt;\Log\O\0"; existing folders are kept.
        /// </summary>
        private string createLogFolders()
        {
            string newLoc = Path.Combine(Program.TDCFolder, "Log");

            if (!Directory.Exists(newLoc))
                Directory.CreateDirectory(newLoc);

            newLoc = Path.Combine(newLoc, "O");

            if (!Directory.Exists(newLoc))
                Directory.CreateDirectory(newLoc);

            newLoc = Path.Combine(newLoc, "0");

            if (!Directory.Exists(newLoc))
                Directory.CreateDirectory(newLoc);

            return newLoc;
        }

        #endregion

        #region end run methods

        /// <summary>
        /// Records the location of the output zip file in a text file
        /// next to the executable and in the registry.
        /// </summary>
        /// <param name="zipFile">the output zip file</param>

        private void saveOutputLocation(string zipFile)
        {
            string filePath = Path.Combine(Program.ExecutingFolder, "OutputLocation.txt");
            // An empty path writes neither the text file nor the registry value.
            if (zipFile != string.Empty)
            {
                string output = "Output zipfile location: " + zipFile;
                this.m_Logger.Info(output);

                // The StreamWriter below truncates the file, so it always ends up holding just the
                // single line.
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }

                using (TextWriter sw = new StreamWriter(filePath))
                {
                    sw.WriteLine(output);
                    sw.Close();
                }

                // Writes through Program.m_TDCKey, which has to be open for writing at this point.
                Program.m_TDCKey.SetValue("OutputLocation", zipFile);
            }
        }

        /// <summary>
        /// Invoked from TrexDeviceManager when all the background tasks are completed.  This can be
        /// grabbing data from attached TREX3 or TREX4 devices, or cancelling the background tasks.
        /// 
        /// Note that this.bgWorker.RunWorkerCompleted() summarizes the outcome for the outer tasks,
        /// within that class, workers are launched to interrogate DCT hardware.  Once those tasks complete
        /// this method is either called to cancel, or finalize the data output by calling PackageFolder().
        /// </summary>        
        public void CompletedTrexDataAsyncCalls()
        {
            // Without a cancel the output is packaged and the form closed; after a cancel the form
            // closes with no output.
            if (!this.AlreadyTriedCancel)
            { 
                this.m_Logger.Info("Finished collecting TREX data.");
                prepareOutput();
            }
            else // the user cancelled and we have to close.
            {
                // go ahead and close the log
                if (this.m_Logger != null)
                {
                    this.m_Logger.Warning("User cancelled. Closing log file and TDC application.");
                    this.m_Logger.Close();
                }

                // Close triggers FormClosing with the flag set, which deletes the working folder.
                this.m_IsCloseForReal = true;
                this.Close();
            }
        }

        private void prepareOutput()
        {
            this.m_Logger.Info("Finished running all tasks.  Preparing zip output.");
            // Leaving marquee style stops the animation while packaging runs.
            pbProgress.Style = ProgressBarStyle.Blocks;
            this.llCancel.Enabled = false;
            // PackageFolder blocks until both archiver passes and the final message box are done,
            // and only then does the form close.
            PackageFolder();
            this.m_IsCloseForReal = true;
            this.Close();
        }
        #endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.llCancel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // bgWorker
            // 
            this.bgWorker.WorkerReportsProgress = true;
            this.bgWorker.WorkerSupportsCancellation = true;
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
            this.bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgWorker_ProgressChanged);
            this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(12, 41);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(430, 21);
            this.pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbProgress.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Collecting";
            // 
            // lblProgress
            // 
            this.lblProgress.AutoSize = true;
            this.lblProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProgress.Location = new System.Drawing.Point(71, 9);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(0, 15);
            this.lblProgress.TabIndex = 2;
            // 
            // llCancel
            // 
            this.llCancel.AutoSize = true;
            this.llCancel.Enabled = false;
            this.llCancel.Location = new System.Drawing.Point(448, 45);
            this.llCancel.Name = "llCancel";
            this.llCancel.Size = new System.Drawing.Size(39, 13);
            this.llCancel.TabIndex = 3;
            this.llCancel.TabStop = true;
            this.llCancel.Text = "cancel";
            this.llCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llCancel_LinkClicked);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(490, 74);
            this.Controls.Add(this.llCancel);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pbProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TREX Data Collector";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion


        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created by InitializeComponent with progress reporting and cancellation enabled, and
        /// wired to the DoWork, ProgressChanged and RunWorkerCompleted handlers.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgWorker;
        /// <summary>
        /// Shows a marquee during collection until prepareOutput switches it to blocks.
        /// </summary>
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.LinkLabel llCancel;
    }
}
