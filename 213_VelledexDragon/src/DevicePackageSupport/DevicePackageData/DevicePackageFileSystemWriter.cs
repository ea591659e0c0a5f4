/*
 * Builds a ".ddpkg" zip in the repository folder from a DevicePackage object and writes a creation
 * log beside it. Put stores the manifest as an XML entry at the archive root and adds the
 * certificate file at the root as well. Each file item goes under "DdFiles\" followed by the part
 * of its source folder that GetDdPath keeps. The archive is saved to "<repo>\<name>.ddpkg". The
 * log writer is opened before anything is added and is closed in the finally block whether or not
 * the save succeeds.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Ionic.Zip;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.Dragon.DevicePackageSupport.Common;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    public class DevicePackageFileSystemWriter : IDevicePackageRepositoryWriter
    {
        private readonly ILogger _logger;
        public string DdPackageRepositoryPath { get; private set; }

        /// <summary>
        /// Only null is rejected; an empty repository path is accepted here.
        /// </summary>
        public DevicePackageFileSystemWriter(string ddPackageRepositoryPath, ILogger logger)
        {
            if (ddPackageRepositoryPath == null)
            {
                throw new ArgumentNullException("ddPackageRepositoryPath");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _logger = logger;
            DdPackageRepositoryPath = ddPackageRepositoryPath;
        }

        public void Put(DevicePackage devicePackage)
        {
            if (devicePackage == null)
            {
                throw new ArgumentNullException("devicePackage");
            }

            // The archive is written to the path passed to Save below, which uses the package name
            // as the file name inside the repository folder.
            ZipFile zip = new ZipFile(devicePackage.PackageManifest.PackageName);
            //---------Add Loging to log the .NET Create call-----------
            zip.StatusMessageTextWriter = new StreamWriter(string.Format(@"{0}\{1}.ziplog.txt", DdPackageRepositoryPath, devicePackage.PackageManifest.PackageName));
            zip.StatusMessageTextWriter.WriteLine(string.Format("Creation log for DevicePackage- '{0}.ddpkg'", devicePackage.PackageManifest.PackageName));
            zip.StatusMessageTextWriter.WriteLine("Zip location- {0}", DdPackageRepositoryPath);
            zip.StatusMessageTextWriter.WriteLine(string.Format("Time(UTC)- {0}", DateTime.UtcNow));
            zip.StatusMessageTextWriter.WriteLine("");

            // First add the manifest to a memory stream so it can be added to the zip file
            XmlSerializer xs = new XmlSerializer(typeof(DevicePackageManifest));
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms);
            xs.Serialize(sw, devicePackage.PackageManifest);
            // Rewinds the stream so the entry is read from the start of the serialized manifest.
            ms.Position = 0;
            zip.AddEntry(string.Format("{0}.{1}", devicePackage.PackageManifest.PackageName, "ddpkgmanifest"), ms);

            // Now add the certificate
            zip.AddFile(string.Format("{0}\\{1}", devicePackage.PackageCertificate.FilePath, devicePackage.PackageCertificate.Filename), "");

            // Now add all the file items
            foreach (var packageFileItem in devicePackage.PackageFileItems)
            {
                var itemFile = string.Format("{0}\\{1}", packageFileItem.FileItemSourcePath, packageFileItem.Filename);
                // Add the dir, excluding the "..\..\DDPackages\ddPackageName\VendorDeviceFolder" part
                var itemDir = GetDdPath(packageFileItem.FileItemSourcePath);
                // For example, source folder "C:\src\HART\Vendor\Dev" becomes the archive folder
                // "DdFiles\HART\Vendor\Dev".
                var itemDestinationDir = string.Format(@"DdFiles\{0}", itemDir);

                zip.AddFile(itemFile, string.Format(@"{0}", itemDestinationDir));
            }

            // The archive comment records the host name of the machine that ran Put.
            zip.Comment= string.Format("This DD Package was created by the DevicePackage application on machine '{0}'", System.Net.Dns.GetHostName());
            try
            {
                zip.Save(string.Format("{0}\\{1}.{2}", DdPackageRepositoryPath, devicePackage.PackageManifest.PackageName, "ddpkg"));
            }
            catch(Exception ex)
            {
                zip.StatusMessageTextWriter.WriteLine(string.Format("Error- unable to save zipped DdPackage {0}- details {1}", devicePackage.PackageManifest.PackageName, ex.Message));
                // The save failure is first written to the log, then rethrown as an
                // ApplicationException that carries the original message text.
                throw new ApplicationException(string.Format("Error- unable to save zipped DdPackage {0}- details {1}", devicePackage.PackageManifest.PackageName, ex.Message));
            }
            finally
            {
                // The finally block writes the archive info and disposes the log writer on success
                // and failure alike.
                zip.StatusMessageTextWriter.WriteLine(@"");
                zip.StatusMessageTextWriter.WriteLine("Zip package info--");
                zip.StatusMessageTextWriter.Write(zip.Info);
                zip.StatusMessageTextWriter.WriteLine(@"");
                zip.StatusMessageTextWriter.WriteLine(@"Closing zip file- time(UTC)- {0}.", DateTime.UtcNow);
                zip.StatusMessageTextWriter.Flush();
                zip.StatusMessageTextWriter.Dispose();
            }
        }

        /// <summary>
        /// Returns the tail of a folder path starting at the last segment equal to the search word,
        /// matched in any case. Trace "C:\src\HART\Vendor\Dev": segments are stripped from the end,
        /// "Dev" (cnt 4), "Vendor" (cnt 11), then "HART" (cnt 16), where the loop stops. The last
        /// cnt-1 = 15 characters, "HART\Vendor\Dev", are returned.
        /// </summary>
        private string GetDdPath(string location)
        {
            string shorterLoc;
            string origLoc = location;
            string searchStr;

            shorterLoc = location;
            searchStr = "";

            // HART is chosen when a segment equals "HART" in any case, else FF. The loop below looks
            // for that segment in any case, and keeps the whole path if none is found.
            if (Array.Exists(location.Split('\\', '/'), s => string.Equals(s, "HART", StringComparison.OrdinalIgnoreCase)))
                searchStr = "HART";
            else
                searchStr = "FF";

            string dir = "";
            int cnt = 0;

            while (!string.Equals(dir, searchStr, StringComparison.OrdinalIgnoreCase))
            {
                dir = Path.GetFileName(shorterLoc); 
                // When the remaining path is shorter than the segment plus its separator, no match
                // is left. cnt is then set so the Substring below returns the whole original path.
                if (shorterLoc.Length < dir.Length + 1)
                {
                    cnt = origLoc.Length + 1;
                    break;
                }
                // cnt counts the characters stripped so far: each segment plus one separator.
                cnt = cnt + dir.Length + 1;//+1 for '\' chr
                shorterLoc = shorterLoc.Remove(shorterLoc.Length - (dir.Length + 1), dir.Length + 1);
            }
            origLoc = origLoc.Substring(origLoc.Length - (cnt - 1), (cnt - 1));

            return origLoc;
        }
    }
}
