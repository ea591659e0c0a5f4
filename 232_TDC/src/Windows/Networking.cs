using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using TDC.Common;

namespace TDC.Windows
{
    /// <summary>
    /// Captures the output of "ipconfig /all" into a text file named after the machine.
    /// </summary>
    class Networking
    {
        #region Properties
        private string m_OutputDir;
        private LogManager m_Logger;
        #endregion // Properties

        #region Methods
        public Networking(LogManager log, string outputDir)
        {
            m_Logger = log;
            m_OutputDir = outputDir;
        }

        /// <summary>
        /// Gets the networking information by getting the IP configuration information
        /// </summary>
        public void GetIPConfig()
        {
            m_Logger.Info("Geting networking info...");
            string outFile = string.Format("{0}\\{1}_IPConfig.txt", m_OutputDir, Environment.MachineName.Trim());
            string filename = "%windir%\\system32\\cmd.exe";
            // The redirect needs cmd.exe, because ipconfig itself cannot write to a file.
            string arg = String.Format("/c ipconfig /all > \"{0}\"", outFile);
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
                    // Blocks with a one-second poll and no timeout until cmd exits.
                    while (!process.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                    // A missing output file is the only failure signal, because the exit code is
                    // not read.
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
