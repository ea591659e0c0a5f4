using System;
using System.IO;
using System.Reflection;

using Microsoft.VisualBasic.FileIO;

using TDC.Common;

namespace TDC.Windows
{
    /// <summary>
    /// Copies files and folders into the output directory. Paths may contain environment variables,
    /// which are expanded before use.
    /// </summary>
    class IO
    {
        #region Properties
        private string m_OutputDir;
        private LogManager m_Logger;
        #endregion // Properties

        #region Methods
        public IO(LogManager log, string outputDir)
        {
            m_Logger = log;
            m_OutputDir = outputDir;
        }

        /// <summary>
        /// Gets the specified file 
        /// </summary>
        /// <param name="file">The path of the file</param>
        public void GetFile(string file)
        {
            m_Logger.Info(String.Format("Getting {0} file...", file));
            string fileFullPath = Environment.ExpandEnvironmentVariables(file);
            if (File.Exists(fileFullPath))
            {
                try
                {
                    // The copy shows Windows progress and overwrite dialogs, and cancelling
                    // throws, which is logged here.
                    FileSystem.CopyFile(fileFullPath,
                        Path.Combine(m_OutputDir, Path.GetFileName(fileFullPath)),
                        UIOption.AllDialogs, UICancelOption.ThrowException);
                }
                catch (Exception exc)
                {
                    m_Logger.Error("  -> Failed! " + exc.Message);
                    m_Logger.Error("  -> Exception: " + exc.GetBaseException().ToString());
                }
            }
            else
            {
                m_Logger.Info("  -> " + fileFullPath + " does not exist!");
            }
        }

        public void GetFiles(string rootPath, string filePattern, string OutputDirSubFolder = "")
        {
            m_Logger.Info("Copying files " + filePattern + " in " + rootPath + "...");
            string fileDirFullPath = Environment.ExpandEnvironmentVariables(rootPath);
            m_Logger.Info(string.Format("  -> Expanding any env var: {0}", fileDirFullPath));            
            if (Directory.Exists(fileDirFullPath))
            {
                #region Top Directory
                var dirInfo = new DirectoryInfo(fileDirFullPath);
                // Subfolders are not searched. Only files directly in the root are copied.
                var dirFiles = dirInfo.GetFiles(filePattern, System.IO.SearchOption.TopDirectoryOnly);
                m_Logger.Info("Found " + dirFiles.Length + " " + filePattern + "...");
                string destinationPathFile;
                foreach (var fi in dirFiles)
                {
                    if (File.Exists(fi.FullName))
                    {
                        // OutputDirSubFolder is relative to m_OutputDir. An empty value places the
                        // files at its top level.
                        destinationPathFile = String.Format("{0}\\{1}",
                                                            Path.Combine(m_OutputDir, OutputDirSubFolder),
                                                            fi.Name);
                        try
                        {
                            FileSystem.CopyFile(fi.FullName, destinationPathFile, UIOption.AllDialogs, UICancelOption.ThrowException);

                        }
                        catch
                        {
                            m_Logger.Warning("User cancelled copy file!");
                        }
                    }
                }
                #endregion
            }
            else
            {
                m_Logger.Warning("Unable to find " + fileDirFullPath);
            }
        }

        /// <summary>
        /// Copies the entire folder structure with its files to the specified output directory
        /// </summary>
        /// <param name="folder">The path of the folder to get</param>
        public void GetFolder(string folder, string OutputDirSubFolder = "")
        {
            m_Logger.Info(String.Format("Getting {0} folder...", folder));
            string folderPath = Environment.ExpandEnvironmentVariables(folder);
            m_Logger.Info(string.Format("  -> Expanding any env var: {0}", folderPath));
            if (Directory.Exists(folderPath))
            {
                try
                {
                    // The destination keeps only the last segment of the source path, for example
                    // C:\A\B becomes <out>\<sub>\B.
                    string destinationPath = Path.Combine(Path.Combine(m_OutputDir, OutputDirSubFolder),folderPath.Substring(folderPath.LastIndexOf("\\") + 1));
                    FileSystem.CopyDirectory(folderPath, destinationPath,
                    UIOption.AllDialogs, UICancelOption.ThrowException);
                    m_Logger.Info(folder + " was successfully copied to " + destinationPath);
                }
                catch (Exception exc)
                {
                    m_Logger.Error("  -> Failed! " + exc.Message);
                    m_Logger.Error("  -> Exception: " + exc.GetBaseException().ToString());
                }
            }
            else
            {
                m_Logger.Info("  -> " + folderPath + " does not exist!");
            }
        }

        /// <summary>
        /// From all user profiles under the main users directory it will get the sub folder
        /// Note: main users directory should be C:\Users or C:\Documents and Settings
        /// </summary>
        /// <param name="usersDirectory">Path to the main user folder -> C:\Users or C:\Documents and Settings</param>
        /// <param name="userSubFolder">User sub folder, path after root user folder</param>
        public void GetFolderFromAllUsers(string usersDirectory, string userSubFolder)
        {
            try
            {
                if (usersDirectory != String.Empty && userSubFolder != String.Empty) 
                {
                    foreach (string userDirectory in Directory.GetDirectories(usersDirectory))
                    {
                        string fileFullDirPath = Path.Combine(userDirectory, userSubFolder);
                        // Strips the drive root so the profile layout is rebuilt under the output
                        // folder. For example, C:\Users\bob\X\Y gives a subfolder of Users\bob\X,
                        // and GetFolder then adds Y.
                        string outPutFolder = Path.GetDirectoryName(fileFullDirPath).Replace(Path.GetPathRoot(usersDirectory), "");
                        GetFolder(fileFullDirPath, outPutFolder);
                    }
                }
                else
                {
                    m_Logger.Info("Users Directory and Sub Folder cannot be empty.");
                }
            }
            catch (Exception exc)
            {
                m_Logger.Error("Exception occurred on method: " + MethodBase.GetCurrentMethod().Name);
                m_Logger.Error("Error: " + exc.Message);
                m_Logger.Error(exc.StackTrace);
            }
        }

        public void GetFilesFromAllUsers(string usersDirectory, string userSubFolder, string filePattern)
        {
            try
            {
                if (usersDirectory != String.Empty && userSubFolder != String.Empty)
                {
                    foreach (string userDirectory in Directory.GetDirectories(usersDirectory))
                    {
                        string fileFullDirPath = Path.Combine(userDirectory, userSubFolder);
                        // Unlike the folder variant, the whole subfolder path is kept, for example
                        // Users\bob\X\Y.
                        string outPutFolder = fileFullDirPath.Replace(Path.GetPathRoot(usersDirectory), "");
                        GetFiles(fileFullDirPath, filePattern, outPutFolder);
                    }
                }
                else
                {
                    m_Logger.Info("Users Directory and Sub Folder cannot be empty.");
                }
            }
            catch (Exception exc)
            {
                m_Logger.Error("Exception occurred on method: " + MethodBase.GetCurrentMethod().Name);
                m_Logger.Error("Error: " + exc.Message);
                m_Logger.Error(exc.StackTrace);
            }
        }

        /// <summary>
        /// Deletes a specified folder along with its files and directories
        /// </summary>
        /// <param name="folder">The folder to delete</param>
        internal void DeleteFolder(string folder)
        {
            Helper.DeleteFolder(folder, true);
        }
        #endregion // Methods
    }
}
