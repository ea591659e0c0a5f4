using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    /// <summary>
    /// The common file helpers (Velledex.InPlant.Common.Helpers), with the sizes and package listings the Fred
    /// services show.
    /// </summary>
    public class FileToolkit : Velledex.InPlant.Common.Helpers.FileToolkit
    {
        private static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A size in bytes in its largest whole unit, e.g. 1536 gives "1.5 KB".
        /// </summary>
        public string GetHumanReadableFileSize(double size)
        {
            var unit = 0;
            while (size >= 1024 && unit < SizeUnits.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return string.Format(CultureInfo.CurrentCulture, "{0:0.##} {1}", size, SizeUnits[unit]);
        }

        /// <summary>
        /// Full paths of the zip archives directly inside a folder.
        /// </summary>
        public List<string> ListZipFilesInDirectory(string folderpath)
        {
            return new List<string>(Directory.EnumerateFiles(folderpath, "*.zip"));
        }
    }
}
