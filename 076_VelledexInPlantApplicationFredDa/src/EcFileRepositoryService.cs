/*
 * Builds a list of content items from the folders and files under a repository path read from user
 * settings, narrowed to one platform's folder when a platform is given. The progress-reporting
 * GetDataAsync does its file-system work synchronously and returns an already completed task that
 * carries either the list or the exception. Two private helpers map a prefix string to a Content
 * kind and read payload names out of a package archive whose path comes from a second setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class EcFileRepositoryService : IContentService
    {
        /// <summary>
        /// The platform given at construction; when it is null, content is read from the repository
        /// root rather than from a platform subfolder.
        /// </summary>
        private IPlatform _platform;

        public EcFileRepositoryService(IPlatform platform)
        {
            _platform = platform;
        }

        public Task SetDataAsync(List<IContent> contents)
        {
            throw new NotImplementedException();
        }

        public Task<List<IContent>> GetDataAsync(List<Guid> contentIdList, IProgress<double> progress)
        {
            throw new NotImplementedException();
        }

        public Task<List<IContent>> GetDataAsync(IProgress<double> progress)
        {
            // The work runs on the caller's thread, and the completion source lets a failure
            // surface through the returned task instead of being thrown from this call.
            var tasker = new TaskCompletionSource<List<IContent>>();

            try
            {
                List<IContent> contents = new List<IContent>();
                ISettings localSettings = new AppConfigSettings(Configuration.User);
                var contentRepositoryLocation = localSettings.GetValue("IpsContentRepository");

                FileToolkit toolkit = new FileToolkit();
                var platformContentLocation = string.Empty;
                if (_platform == null)
                {
                    platformContentLocation = contentRepositoryLocation;

                }
                else
                {
                    // The name is appended with no separator, so the configured location must
                    // already end in one for this to name the platform's subfolder.
                    platformContentLocation = contentRepositoryLocation + _platform.Name;
                }

                var contentsDirectories = new List<string>();
                // Each immediate subfolder contributes the file names the toolkit lists for it;
                // files lying directly in the platform folder are not taken at this stage.
                foreach (var folder in Directory.EnumerateDirectories(platformContentLocation))
                {
                    contentsDirectories.AddRange(toolkit.ListFilenamesInDirectory(folder));
                }
                // The files directly inside the platform folder are used only when the subfolders
                // yield nothing, including when there are no subfolders.
                if (contentsDirectories.Count == 0)
                {
                    contentsDirectories.AddRange(Directory.EnumerateFiles(platformContentLocation));
                }
                var progressIterator = 0;
                foreach (var filename in contentsDirectories)
                {
                    progressIterator++;
                    var name = Path.GetFileNameWithoutExtension(filename);
                    // Only Name, the file name without its extension, and Location, the full path,
                    // are set; every other content property keeps its default.
                    contents.Add(new VelledexContent()
                    {
                        Name = name,
                        Location = filename

                    });
                    
                    if (progress != null)
                    {
                        // Progress is the share of items handled so far, so with four files the
                        // reports are 25, 50, 75 and 100.
                        var percentage = ((double)progressIterator / contentsDirectories.Count) * 100;
                        progress.Report(percentage);
                    }
                }

                tasker.SetResult(contents);

            }
            catch (Exception ex)
            {
                tasker.SetException(ex);
            }

            return tasker.Task;

        }

        public Task<List<IContent>> GetDataAsyncOnLocation(string path, IProgress<double> progress)
        {
            throw new NotImplementedException();
        }

        public Task<TransferRequestResult> TransferData(TransferRequestSpecifier specifier, IProgress<double> progress)
        {
            throw new NotImplementedException();
        }

        public Task DeleteDataAsync(List<Guid> contentIdList)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Maps an exact, case-sensitive prefix to a Content kind; any string not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Content DetermineType(string prefix)
        {
            switch (prefix)
            {
                case "Application":
                    return Content.Application;
                case "ApplicationUpdate":
                    return Content.ApplicationUpdate;
                case "OsUpdate":
                    return Content.OsUpdate;
                case "DD":
                    return Content.DeviceDriver;
                case "DDUpdate":
                    return Content.DeviceDriverUpdate;
                default:
                    throw new ArgumentOutOfRangeException(nameof(prefix));
            }
        }

        private IEnumerable<String> DetermineContentsInPackage(string packageId)
        {
            var contentList = new List<string>();

            ISettings localSettings = new AppConfigSettings(Configuration.User);
            var contentRepositoryLocation = localSettings.GetValue("EStoreContentRepository");

            // The package id is upper-cased for both the folder and the file name, so "abc"
            // becomes the repository location followed by \ABC\ABC.zip.
            var zipLocation = contentRepositoryLocation + "\\" + packageId.ToUpper() + "\\" + packageId.ToUpper() + ".zip";

            Console.WriteLine("Reading Archive : " + zipLocation);
            Console.WriteLine("Install Package Id : " + packageId);

            using (ZipArchive archive = ZipFile.OpenRead(zipLocation))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Searching for payload files
                    if (entry.FullName.Contains(".CAB") || entry.FullName.Contains(".sym") || entry.FullName.Contains(".nb0") || entry.FullName.Contains(".ddpkg"))
                    {
                        // Entry paths use forward slashes, and index 2 is read, so a matching
                        // entry must lie at least two folders deep; for example,
                        // DU1/Payload/App.v2.CAB splits into DU1, Payload and App.v2.CAB.
                        var duList = entry.FullName.Split('/');

                        Console.WriteLine("Deployment Unit Id  : " + duList[0]);

                        Console.WriteLine("Deployment Unit Name: " + duList[2]);
                        // Only the part before the first dot is kept, so App.v2.CAB adds App; the
                        // extension test above is case-sensitive, so .cab entries do not match.
                        var final = duList[2].Split('.');
                        contentList.Add(final[0]);
                    }
                }
            }
            return contentList;

        }

    }
}
