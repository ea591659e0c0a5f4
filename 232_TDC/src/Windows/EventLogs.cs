using System;
using System.IO;
using System.Management;

using Microsoft.VisualBasic.FileIO;

using TDC.Common;

namespace TDC.Windows
{
    /// <summary>
    /// Backs up the Application, Security and System event logs into an EL subfolder of the output
    /// directory.
    /// </summary>
    class EventLogs
    {
        #region Fields
        private const string EVENT_LOGS_FOLDER_NAME = "EL";
        #endregion // Fields

        #region Properties
        private string m_OutputDir;
        private LogManager m_Logger;
        #endregion // Properties

        #region Methods
        public EventLogs(LogManager log, string outputDir)
        {
            m_Logger = log;
            m_OutputDir = outputDir + string.Format("\\{0}", EVENT_LOGS_FOLDER_NAME );
        }

        public void GetEventLogs()
        {
            try
            {
                // Only these three properties are fetched, and the loop below skips any entry where
                // one of them is null.
                // It is built inside the try, since a framework without WMI (Mono) throws here.
                SelectQuery queryObj = new SelectQuery("Win32_NTEventLogFile",
                                                   "LogFileName='Application' or logfilename='security' or logfilename='system'",
                                                   new string[] { "Name", "FileName", "Extension" });
                if (!Directory.Exists(m_OutputDir))
                {
                    Directory.CreateDirectory(m_OutputDir);
                }

                ManagementScope msc = new ManagementScope();
                msc.Options.Impersonation = ImpersonationLevel.Impersonate;
                // Privileges are enabled because backing up the Security log requires the
                // backup/security privilege.
                msc.Options.EnablePrivileges = true;
                msc.Connect();

                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(msc, queryObj);
                m_Logger.Info("Event Log Query String: " + queryObj.QueryString);
                // This runs the query once just to log the count. The foreach below runs it again.
                m_Logger.Info("Query Results Count: " + objSearcher.Get().Count);
                foreach (ManagementObject mgmntObjRead in objSearcher.Get())
                {
                    if (mgmntObjRead["Name"] != null && mgmntObjRead["FileName"] != null && mgmntObjRead["Extension"] != null)
                    {
                        m_Logger.Info(String.Format("Getting {0} event log...", mgmntObjRead["FileName"].ToString()));
                        m_Logger.Info("Event Log Name: " + mgmntObjRead["Name"]);
                        m_Logger.Info("Event Log Filename: " + mgmntObjRead["FileName"]);
                        m_Logger.Info("Event Log Extension: " + mgmntObjRead["Extension"]);
                        string fileFullPath = String.Format("{0}\\{1}.{2}",
                                                            m_OutputDir,
                                                            mgmntObjRead["FileName"].ToString(),
                                                            mgmntObjRead["Extension"].ToString());
                        m_Logger.Info(String.Format("Backing up event log in {0}...", fileFullPath));
                        try
                        {
                            // On failure the live log file is copied directly instead. An
                            // exception from that copy reaches the outer catch and stops the
                            // remaining logs.
                            mgmntObjRead.InvokeMethod("BackupEventLog", new object[] { fileFullPath });
                            m_Logger.Info(String.Format("Finished backing up {0} event log...", mgmntObjRead["FileName"].ToString()));
                        }
                        catch (Exception ex)
                        {
                            m_Logger.Error("Failed BackupEventLog: " + ex.GetBaseException().ToString());
                            m_Logger.Error(String.Format("Manual copy {0}...", mgmntObjRead["Name"]));
                            FileSystem.CopyFile(mgmntObjRead["Name"].ToString(), fileFullPath,
                                                UIOption.AllDialogs, UICancelOption.ThrowException);
                        }

                    }
                    else
                    {
                        m_Logger.Info("Failed to backup event log. The name, filename, or extension does not exist");
                    }
                }
            }
            catch (Exception exc)
            {
                m_Logger.Error("  -> Failed! " + exc.Message);
                m_Logger.Error("  -> Exception: " + exc.GetBaseException().ToString());
            }
        }

        #endregion // Methods
    }
}
