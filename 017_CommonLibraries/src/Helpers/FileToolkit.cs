/*
 * Thin wrappers over System.IO that read a whole text file or list the files or subdirectories
 * directly under a folder, each as a path built from the given folder.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace CommonLibraries.Helpers
{
    public class FileToolkit
    {
        public String ReadFileContents(String path)
        {
            var fileContents = String.Empty;

            // The catch only rethrows, so any IO, access or argument exception reaches the caller
            // with its stack trace intact.
            try
            {
                fileContents = File.ReadAllText(path);
            }
            catch (Exception)
            {
                throw;
            }

            return fileContents;
        }

        public List<String> ListFilenamesInDirectory(String folderpath)
        {
            var filenames = new List<String>();

            try
            {
                // Only the folder's top level is listed; subfolders are not searched, and an empty
                // folder yields an empty list.
                foreach (var file in Directory.EnumerateFiles(folderpath))
                {
                    filenames.Add(file);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return filenames;
        }


        public List<String> ListDirectoryNamesInRoot(String rootPath)
        {
            var dirNames = new List<String>();

            try
            {
                // Each entry is a path combined with rootPath, not the bare directory name.
                foreach (var dirPath in Directory.EnumerateDirectories(rootPath))
                {
                    dirNames.Add(dirPath);
                }
            }
            catch (Exception)
            {

                throw;
            }

            return dirNames;
        }
    }
}
