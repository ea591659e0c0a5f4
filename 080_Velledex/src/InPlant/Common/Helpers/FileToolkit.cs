/*
 * Instance wrappers over System.IO that read a whole file as text and list the files or
 * subdirectories of a folder into lists. Each catch rethrows the exception unchanged, so callers
 * see the errors the framework calls raise, such as for a missing path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Velledex.InPlant.Common.Helpers
{
    public class FileToolkit
    {
        public string ReadFileContents(string path)
        {
            var contents = string.Empty;

            try
            {
                contents = File.ReadAllText(path);
            }
            catch (Exception)
            {

                throw;
            }

            return contents;
        }

        public List<string> ListFilenamesInDirectory(string folderpath)
        {
            var items = new List<string>();

            try
            {
                // Lists only files directly in folderpath; returned paths start with folderpath as
                // given, so a relative folder yields relative paths.
                foreach (var item in Directory.EnumerateFiles(folderpath))
                {
                    items.Add(item);
                }
            }
            catch (Exception)
            {

                throw;
            }

            return items;
        }

        /// <summary>
        /// Full paths of the files matching searchPattern, below the folder too when searchOption
        /// says so.
        /// </summary>
        public List<string> ListFilenamesInDirectory(string folderpath, string searchPattern, SearchOption searchOption)
        {
            // Copying into a list runs the whole enumeration here, so errors met while walking
            // subfolders surface from this call rather than later.
            return new List<string>(Directory.EnumerateFiles(folderpath, searchPattern, searchOption));
        }

        public List<string> ListDirectoryNamesInRoot(string rootPath)
        {
            var items = new List<string>();

            try
            {
                foreach (var item in Directory.EnumerateDirectories(rootPath))
                {
                    items.Add(item);
                }
            }
            catch (Exception)
            {

                throw;
            }
            return items;
        }
    }
}
