/*
 * Turns a file-system content repository into lists of IContent items and copies package files
 * between folders; storing, fetching by ID and deleting are not supported and throw. GetDataAsync
 * reads the repository root from the user setting "EStoreContentTypeRepository". It splits each
 * directory name there into a type prefix and a package id, then opens that package's archive
 * through DetermineContentsInPackage, adding one item per matching entry. GetDataAsyncOnLocation
 * instead walks the subfolders of a given path, adding one item per .xml file and one per zip
 * file. The listing and transfer methods do all their work before returning and complete a
 * TaskCompletionSource, so failures arrive as a faulted task rather than as a throw from the call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using System;
using System.IO;
using System.IO.Compression;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    /// <summary>
    /// Serves as an adapter for retrieving FRED content from device content repositories.
    /// </summary>
    public class FileRepositoryService : IContentService
    {

        /// <summary>
        /// Suffix added to identifiers without an extension in TransferData, and to the archive
        /// path built in DetermineContentsInPackage.
        /// </summary>
        private const string PackageExtension = ".cmspkg";

        #region IContentService Members

        /// <summary>
        /// Commits the collection of contents to the persistent Content provider
        /// </summary>
        /// <param name="contents">A collection of Content objects to commit </param>
        /// <returns>Void task</returns>        
        public Task SetDataAsync(List<IContent> contents)
        {
            // Throws from the call itself instead of returning a faulted task, so the exception
            // surfaces even before the caller awaits.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets all the specific contents defined in the ID list.
        /// </summary>
        /// <param name="contentIdList">
        /// The collection of content Ids.  
        /// </param>                  
        /// <param name="progress"></param>
        /// <returns>
        ///     A Collection of IContent objects.  
        /// </returns>        
        public Task<List<IContent>> GetDataAsync(List<Guid> contentIdList, IProgress<double> progress)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets all content currently matching the IContent schema.
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public Task<List<IContent>> GetDataAsync(IProgress<double> progress)
        {
            // The task is completed before this method returns, so all directory and archive
            // reading runs on the caller's thread and the returned task is already finished.
            var tcs = new TaskCompletionSource<List<IContent>>();
            try
            {
                var contentsCollection = new List<IContent>();

                // The setting names the repository root whose entries are read as content types;
                // DetermineContentsInPackage reads the same key again.
                ISettings settings = new AppConfigSettings(Configuration.User);
                var repo = settings.GetValue("EStoreContentTypeRepository");

                var fileTools = new FileToolkit();
                var contentTypes = fileTools.ListDirectoryNamesInRoot(repo);

                // A double, so the division on the progress line is done in floating point; with
                // integers it would give 0 until the last directory.
                double count = 0;
                foreach (var contentType in contentTypes)
                {
                    count++;

                    // GetFileNameWithoutExtension drops anything after the last dot, then the name
                    // is split on underscores: an entry "OsUpdate_X" gives type "OsUpdate" and
                    // package "X".
                    var contentPrefix = Path.GetFileNameWithoutExtension(contentType);
                    string[] splitTypeVersion = contentPrefix.Split('_');
                    string type = splitTypeVersion[0];


                    // A name with no underscore has only one part, so index 1 throws
                    // IndexOutOfRangeException and the whole listing faults. Parts after a second
                    // underscore are ignored.
                    var packageName = splitTypeVersion[1];

                    // Opens the package archive under the root; if the archive has no matching
                    // entries, this directory contributes no items.
                    var contentNames = DetermineContentsInPackage(packageName);

                    foreach (var name in contentNames)
                    {
                        // The package part must parse as a GUID or new Guid throws
                        // FormatException. Every item from one package gets the same Id, written
                        // as 32 hex digits without hyphens, so Id does not identify a single item.
                        contentsCollection.Add(
                            new VelledexContent
                            {
                                Id = new Guid(splitTypeVersion[1]).ToString("N"),
                                Name = name,
                                Location = contentType,
                                ContentType = DetermineType(type)
                            }
                            );

                        
                    }

                    // Progress is reported once per directory: with 4 directories the values are
                    // 25, 50, 75 and 100.
                    if (progress != null)
                    {
                        var progressPercentage = (count/contentTypes.Count)*100;
                        progress.Report(progressPercentage);
                    }
                }

                tcs.SetResult(contentsCollection);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Each subdirectory of path is treated as a target platform. Any file in it whose name
        /// contains ".xml" becomes a Setup item with the file's text as Details, and each zip file
        /// becomes an item typed by its name prefix. Ids are new random GUIDs on every call, so the
        /// same file gets a different Id each time.
        /// </summary>
        public Task<List<IContent>> GetDataAsyncOnLocation(string path, IProgress<double> progress)
        {
            var tcs = new TaskCompletionSource<List<IContent>>();
            try
            {
                var contentsCollection = new List<IContent>();
                var repo = path;
                var fileTools = new FileToolkit();
                var repos = fileTools.ListDirectoryNamesInRoot(repo);

                foreach (var reps in repos)
                {
                    repo = string.Empty;
                    // Plain concatenation, so path must end with a separator: "D:\content\" plus
                    // entry "Alpha" gives "D:\content\Alpha\".
                    repo = path + Path.GetFileNameWithoutExtension(reps) + @"\";

                    var contents = fileTools.ListZipFilesInDirectory(repo);
                    var filenames = fileTools.ListFilenamesInDirectory(repo);

                    foreach (var fileName in filenames)
                    {
                        // Case-sensitive substring test, so "a.xml.bak" also matches while "A.XML"
                        // does not.
                        if (fileName.Contains(".xml"))
                        {                               
                            var fileSize = 0;
                            
                            FileInfo f = new FileInfo(fileName);
                            // Size is in whole thousands of bytes, truncated: 2,500 bytes gives 2
                            // and anything under 1,000 gives 0. A length above int.MaxValue makes
                            // int.Parse throw and faults the whole listing, since this loop has no
                            // local catch.
                            fileSize = int.Parse(f.Length.ToString())/1000;
                            var attsXml = fileTools.ReadFileContents(fileName);

                            contentsCollection.Add(
                                new VelledexContent
                                {
                                    Id = Guid.NewGuid().ToString("N"),
                                    Name = Path.GetFileNameWithoutExtension(fileName),
                                    Details = attsXml,
                                    Location = fileName,
                                    TargetPlatform = Path.GetFileNameWithoutExtension(reps),
                                    ContentType = Content.Setup,
                                    Size  = fileSize
                                }
                                );                                
                        }
                    }

                    // Reset for each subfolder, so progress climbs from 0 to 100 once per folder
                    // rather than across the whole listing; a folder without zips reports nothing.
                    double count = 0;
                    foreach (var cntPath in contents)
                    {
                        int fileSize = 0;
                        // Any failure reading the size is swallowed here, leaving Size at 0 while
                        // the item is still added.
                        try
                        {
                             FileInfo fs = new FileInfo(cntPath);
                             fileSize = int.Parse(fs.Length.ToString())/1000;
                        }
                        catch (Exception e)
                        {
                            
                            
                        }
                        count++;
                        var cnt = Path.GetFileNameWithoutExtension(cntPath);
                        string[] splitCnt = cnt.Split('_');

                        string preRelease = null;
                        // Split always yields at least one part; preRelease is the last part only
                        // when there are two or more. "Application_Viewer_2.1" gives "2.1", while
                        // "Viewer" leaves it null.
                        if (splitCnt.Count()-1 != 0)
                        {
                            preRelease = splitCnt[splitCnt.Count()-1];
                        }
                        string version;
                        // Both branches assign "1.0", so every zip item gets Version "1.0"
                        // whatever preRelease holds.
                        if (preRelease != null && !preRelease.Contains("."))
                        {
                            version = "1.0";
                        }
                        else
                        {
                            version = "1.0";
                        }

                        // Name and Details both hold the file name without its extension; the
                        // first underscore part picks the type, and unknown prefixes become
                        // Application.
                        contentsCollection.Add(
                            new VelledexContent
                            {
                                Id = Guid.NewGuid().ToString("N"),
                                Name = cnt,
                                Details = cnt,
                                Location = cntPath,
                                Version = version,
                                TargetPlatform = Path.GetFileNameWithoutExtension(reps),
                                ContentType = DetermineType(splitCnt[0]),
                                Size = fileSize
                            });



                        if (progress != null)
                        {
                            // With 3 zips in a folder the reports are about 33.3, 66.7 and 100.
                            var progressPercentage = (count/contents.Count)*100;
                            progress.Report(progressPercentage);
                        }
                    }
                }

                tcs.SetResult(contentsCollection);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }
            return tcs.Task;
        }
        /// <summary>
        /// Copy from source location received in the specifier to a target location using the provider.  
        /// </summary>
        /// <param name="specifier">Location and CSM stuff is in here</param>        
        /// <param name="progress"></param>
        /// <returns>A transfer request result object.</returns>        
        public Task<TransferRequestResult> TransferData(TransferRequestSpecifier specifier, IProgress<double> progress)
        {
            var tcs = new TaskCompletionSource<TransferRequestResult>();
            try
            {
                // progress is used without a null check; a null progress throws here, inside the
                // try, so the task faults before any file is touched.
                progress.Report(10);
                // A payload that is not an IContent faults the task here. A null payload passes
                // the cast, but the copy still happens and the later DeleteAfterOperation read
                // then throws.
                var content = (IContent)specifier.ContentPayload;

                // identify the location of the file to transfer
                var src = string.Empty;
                var dest = string.Empty;

                // With an extension, the source is joined with Path.Combine, and the destination
                // keeps only the file name: identifier "sub\a.zip" lands at TargetPath plus
                // "a.zip". Without one, both paths are concatenated with ".cmspkg", so SourcePath
                // and TargetPath need trailing separators; for example SourcePath "X\" and "PKG1"
                // give "X\PKG1.cmspkg".
                if (Path.HasExtension(specifier.ContentIdentifier))
                {
                    src = Path.Combine(specifier.SourcePath, specifier.ContentIdentifier);
                    dest = specifier.TargetPath + Path.GetFileName(specifier.ContentIdentifier);
                }
                else
                {
                    src = specifier.SourcePath + specifier.ContentIdentifier + PackageExtension;
                    dest = specifier.TargetPath + specifier.ContentIdentifier + PackageExtension;
                }

                // File.Copy does not create missing folders, so the target directory is made
                // first.
                if (!Directory.Exists(specifier.TargetPath))
                    Directory.CreateDirectory(specifier.TargetPath);

                // Overwrite is true, so an existing file at dest is replaced.
                File.Copy(src, dest, true);

                // Deleting only after a successful copy means a failed copy throws first and
                // leaves the source in place.
                if (content.DeleteAfterOperation)
                    File.Delete(src);

                progress.Report(100);

                // Only reached on success, so IsCompleted is always true here; failures produce a
                // faulted task, not a result.
                tcs.SetResult(
                    new TransferRequestResult
                    {
                        TransferRequestId = specifier.TransferRequestId,
                        PlatformId = specifier.PlatformId,
                        ContentIdentifier = specifier.ContentIdentifier,
                        IsCompleted = true
                    }
                    );
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }
            return tcs.Task;
        }

        
        /// <summary>
        /// Deletes all content specified by the collection of content IDs.
        /// </summary>
        /// <param name="contentIdList">The Content IDs to delete.</param>
        /// <returns>Void Task</returns>
        public Task DeleteDataAsync(List<Guid> contentIdList)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region Private Helper Method
        /// <summary>
        /// Matching is exact and case-sensitive; any other prefix, including null, falls through to
        /// Application, which is the same value the "Application" case returns.
        /// </summary>
        private Content DetermineType(string prefix)
        {
            switch (prefix)
            {
                case ("Application"):
                    return Content.Application;
                case ("ApplicationUpdate"):
                    return Content.ApplicationUpdate;
                case ("OsUpdate"):
                    return Content.OSUpdate;
                case ("DD"):
                    return Content.DriverDeployment;
                case ("DDUpdate"):
                    return Content.DriverDeploymentUpdate;
            }
            return Content.Application;
        }

        /// <summary>
        /// Builds root\ID\ID.cmspkg with the id upper-cased, so "ab12" opens root +
        /// "\AB12\AB12.cmspkg". A missing or unreadable archive throws out to GetDataAsync's catch
        /// and faults its task.
        /// </summary>
        private IEnumerable<string> DetermineContentsInPackage(string packageId)
        {
            List<string> retVal = new List<string>();
            
            ISettings settings = new AppConfigSettings(Configuration.User);
            var repo = settings.GetValue("EStoreContentTypeRepository");

                var package = repo + @"\" + packageId.ToUpper() + @"\" + packageId.ToUpper() + PackageExtension;

            Console.WriteLine("Reading Archive : " + package);
            Console.WriteLine("Install Package Id : " + packageId);

            using (ZipArchive archive = ZipFile.OpenRead(package))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Case-sensitive substring tests: ".CAB" only matches upper case, ".sym" and
                    // ".nb0" only lower case, and they match anywhere in the entry path.
                    if (entry.FullName.Contains(".CAB") || entry.FullName.Contains(".sym") || entry.FullName.Contains(".nb0"))
                    {
                        // This is a CAB and needs to be processed for its name since the name is stored in the config.xml
                        if (entry.FullName.Contains("/"))
                        {
                            // Only the first two path segments are read: "Unit1/Viewer.CAB" gives
                            // "Viewer", and "a/b/c.CAB" gives "b". The name is cut at the first
                            // dot.
                            var cabNameParts = entry.FullName.Split('/');
                            Console.WriteLine("Deployment Unit Id  : " + cabNameParts[0]);
                            Console.WriteLine("Deployment Unit Name: " + cabNameParts[1]);
                            var componentName = cabNameParts[1].Split('.')[0];


                            retVal.Add(componentName);
                        }
                        else
                        {
                            // An entry at the archive root is added whole, extension included.
                            retVal.Add(entry.FullName);
                        }
                    }


                }
            }

            return retVal;

        }
        #endregion
    }
}
