/*
 * Handles browse, create, delete, move and copy requests that arrive on five topics, and keeps
 * each one inside the root folder given at construction. The base class passes each request to
 * ProcessRequest. That method resolves paths through KeepInFolder, runs the file-system operation,
 * lists the affected directory with GetFilesFromDirectory and sends the listing back with a
 * status. If the operation fails, the error is logged and rethrown before any response is sent.
 * Cancellation, pausing and resuming are accepted but do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.Requests;

namespace Velledex.PlatformComm.LargeDataTransfer
{
    public class FileSystemRequestReceiver : RequestReceiverBase<LdtItem, LdtItemsData>
    {
        /// <summary>
        /// Root folder, stored as given; every request path is resolved against its full form
        /// inside KeepInFolder.
        /// </summary>
        private readonly string _path;

        public FileSystemRequestReceiver(string path)
            : base(new EndPoint(
                new PlatformId(PlatformManager.LocalPlatformName),
                new ApplicationId("LDT_SERVER_RECEIVER")),
                new[]
                {
                    new Topic<string>("LDT_BROWSE"),
                    new Topic<string>("LDT_CREATE"),
                    new Topic<string>("LDT_DELETE"),
                    new Topic<string>("LDT_MOVE"),
                    new Topic<string>("LDT_COPY")
                },
                false,
                false)
        {
            _path = path;
            Start();
        }

        protected override void ProcessRequest(RequestSpecifier<LdtItem> requestSpecifier)
        {
            var ldtItem = requestSpecifier.TopicRequestData.Data;
            // Browse with an empty Path lists this unresolved root; the other topics replace it
            // with the parent of the item they touched.
            var targetDirectory = _path;
            var searchPattern = "*";
            bool status = true;
            // Stays empty when the directory to list does not exist, so the response carries no
            // items.
            var items = new LdtItem[] { };

            try
            {
                switch (requestSpecifier.Topic.Tag)
                {
                    case "LDT_BROWSE":
                        if (!string.IsNullOrEmpty(ldtItem.Path))
                        {
                            // A relative browse path such as "sub" resolves under the root; an
                            // absolute path is accepted only if it lies inside the root.
                            targetDirectory = KeepInFolder(ldtItem.Path);
                        }

                        if (!string.IsNullOrEmpty(ldtItem.NewPath))
                        {
                            searchPattern = ldtItem.NewPath; //browsePattern is apssed as NewPath to support older version
                        }

                        break;
                    case "LDT_CREATE":
                        ldtItem.Path = KeepInFolder(ldtItem.Path);
                        // The parent of the new item is listed, so the response shows the item
                        // that was just created.
                        targetDirectory = Path.GetDirectoryName(ldtItem.Path);
                        if (ldtItem.Type == LdtItemType.File)
                        {
                            File.Create(ldtItem.Path).Dispose();
                        }
                        else
                        {
                            Directory.CreateDirectory(ldtItem.Path);
                        }
                        break;
                    case "LDT_DELETE":
                        ldtItem.Path = KeepInFolder(ldtItem.Path);
                        targetDirectory = Path.GetDirectoryName(ldtItem.Path);
                        if (ldtItem.Type == LdtItemType.File)
                        {
                            File.Delete(ldtItem.Path);
                        }
                        else
                        {
                            // Directory.Delete without the recursive flag throws IOException for a
                            // non-empty folder, which reaches the catch below.
                            Directory.Delete(ldtItem.Path);
                        }
                        break;
                    case "LDT_MOVE":
                        ldtItem.Path = KeepInFolder(ldtItem.Path);
                        ldtItem.NewPath = KeepInFolder(ldtItem.NewPath);
                        // For a move, the destination's parent is listed, not the source's.
                        targetDirectory = Path.GetDirectoryName(ldtItem.NewPath);
                        if (ldtItem.Type == LdtItemType.File)
                        {
                            File.Move(ldtItem.Path, ldtItem.NewPath);
                        }
                        else
                        {
                            Directory.Move(ldtItem.Path, ldtItem.NewPath);
                        }
                        break;
                    case "LDT_COPY":
                        ldtItem.Path = KeepInFolder(ldtItem.Path);
                        ldtItem.NewPath = KeepInFolder(ldtItem.NewPath);
                        targetDirectory = Path.GetDirectoryName(ldtItem.NewPath);
                        if (ldtItem.Type == LdtItemType.File)
                        {
                            // File.Copy without overwrite throws if the destination file already
                            // exists.
                            File.Copy(ldtItem.Path, ldtItem.NewPath);
                        }
                        else
                        {
                            // The folder copy always recurses into subfolders.
                            DirectoryCopy(ldtItem.Path, ldtItem.NewPath, true);
                        }
                        break;
                    default:
                        throw new NotSupportedException(
                            $"Unsupported topic: {requestSpecifier.Topic.Tag}");
                }
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error("Server Items Request error: {0}", ex);
                // Rethrowing skips SendResponse, so a failed operation gets no status-false reply
                // from this method.
                throw;
            }

            // Browsing a missing folder such as "missing" ends here: status false, empty items,
            // with targetDirectory still reported.
            if (Directory.Exists(targetDirectory))
            {
                items = GetFilesFromDirectory(targetDirectory, searchPattern);
            }
            else
            {
                status = false;
            }
            
            var ldtItemsData = new LdtItemsData(targetDirectory, items);

            SendResponse(
                requestSpecifier.Id,
                new Status(status),
                new TopicData<LdtItemsData>(ldtItemsData));
        }

        protected override void ProcessCancellation(RequestSpecifier<LdtItem> requestSpecifier)
        {
        }

        protected override void ProcessPausing(RequestSpecifier<LdtItem> requestSpecifier)
        {
        }

        protected override void ProcessResuming(RequestSpecifier<LdtItem> requestSpecifier)
        {
        }

        /// <summary>
        /// The full path of an absolute path, or of one relative to the receiver's folder; a path
        /// outside that folder is refused.
        /// </summary>
        private string KeepInFolder(string path)
        {
            // Resolved on every call, so a relative _path follows the process's current directory.
            var folder = Path.GetFullPath(_path);
            // Path.Combine drops the root when path is already rooted, so absolute paths pass
            // through to the check unchanged. A null path makes Path.Combine throw, which the
            // request's catch logs and rethrows.
            var fullPath = Path.GetFullPath(Path.Combine(folder, path));
            // The trailing separator keeps a sibling such as "C:\data2" from matching the root
            // "C:\data".
            var inFolder = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Appending a separator to fullPath lets the root itself pass: an empty path gives
            // "C:\data\", which equals inFolder. "..\other" becomes "C:\other\" and is refused.
            // The comparison ignores case.
            if (!(fullPath + Path.DirectorySeparatorChar).StartsWith(inFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException(string.Format("The path is outside the folder {0}: {1}", _path, path));
            }

            return fullPath;
        }

        private LdtItem[] GetFilesFromDirectory(string targetDirectory, string searchPattern)
        {
            var result = new List<LdtItem>();

            // Only the top level is searched. Folders come first with size 0, then files with
            // their byte length, and both use the same pattern.
            var directories = Directory.GetDirectories(targetDirectory, searchPattern);
            foreach (var directory in directories)
            {
                result.Add(new LdtItem(LdtItemType.Folder, directory, 0));
            }

            var files = Directory.GetFiles(targetDirectory, searchPattern);
            foreach (var file in files)
            {
                var fileInfo = new FileInfo(file);

                // FileInfo.Length is a non-negative long, so the cast to ulong keeps its value.
                result.Add(new LdtItem(LdtItemType.File, file, (ulong)fileInfo.Length));
            }

            return result.ToArray();
        }

        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Copies the tree depth-first. Each level creates its destination folder if it is
            // missing, copies its files, then recurses into its subfolders when copySubDirs is
            // true.
            var dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                // An existing destination folder is reused, so its contents are merged with the
                // copied ones.
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                string tempPath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so a file with the same name already in the destination
                // throws and stops the copy partway. Files copied before that point stay in place.
                file.CopyTo(tempPath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                var dirs = dir.GetDirectories();
                foreach (var subdir in dirs)
                {
                    string tempPath = Path.Combine(destDirName, subdir.Name);
                    // The same flag is passed down, so a true value copies the whole subtree.
                    DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
                }
            }
        }
    }
}
