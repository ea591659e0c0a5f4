using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using TDC.Common;

namespace TDC.Windows
{
    /// <summary>
    /// Runs msinfo32 to write an .nfo system report named after the machine into the output
    /// directory.
    /// </summary>
    class MsInfo
    {
        #region Properties
        private string m_OutputDir;
        private LogManager m_Logger;
        private int m_ProcId;
        /// <summary>
        /// Set once the process has started so other code can find the running msinfo32. Before
        /// that it is 0.
        /// </summary>
        public int ProcId
        {
            get { return m_ProcId; }
        }
        #endregion // Properties

        #region Methods
        public MsInfo(LogManager log, string outputDir)
        {
            m_Logger = log;
            m_OutputDir = outputDir;
        }

        /// <summary>
        /// Gets the MSInfo32's nfo file with system information
        /// </summary>
        public void GetMSInfo32()
        {
            string outFile = string.Format("{0}\\{1}_MSInfo32.nfo", m_OutputDir, Environment.MachineName.Trim());
            string filename = Environment.ExpandEnvironmentVariables("%ComSpec%");
            string arg = String.Format("/c msinfo32 /nfo \"{0}\"", outFile);
            // On XP/2003 the executable is called directly from its shared folder. Otherwise it
            // goes through the command shell so msinfo32 is found on the path.
            if (Helper.IsXP2003())
            {
                filename = Environment.ExpandEnvironmentVariables("%CommonProgramFiles%\\Microsoft Shared\\MSInfo\\msinfo32.exe");
                arg = String.Format("/nfo \"{0}\"", outFile);

                m_Logger.Info("Geting MSInfo32 info, this may take several minutes...");
            }
            else
            {
                m_Logger.Info("Geting MSInfo32 info, please do not cancel \"System Information\" dialog...");
            }

            Process process = new Process();
            process.StartInfo.FileName = Environment.ExpandEnvironmentVariables(filename);
            process.StartInfo.Arguments = arg;
            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            if (File.Exists(process.StartInfo.FileName))
            {
                m_Logger.Debug(String.Format("Launching {0} {1}...", process.StartInfo.FileName, process.StartInfo.Arguments));

                try
                {
                    process.Start();
                    m_ProcId = process.Id;
                    // Polls once a second and blocks the caller until msinfo32 exits, with no
                    // timeout.
                    while (!process.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                    // The exit code is not checked. Success is judged only by whether the file
                    // exists.
                    if (!File.Exists(outFile))
                    {
                        m_Logger.Error("  -> Failed!");
                        m_Logger.Error("  -> " + outFile + " does not exist!");
                    }
                
                }
                catch (Exception exc)
                {
                    m_Logger.Error("  -> Failed! " + exc.Message);
                    m_Logger.Error("  -> Exception: " + exc.GetBaseException().ToString());
                }
            }
            else
            {
                m_Logger.Info("  -> " + String.Format("{0} does not exist!", process.StartInfo.FileName));
            }
        }
        #endregion // Methods
    }
}
