/*
 * Stands in for the platform install logic, driven by files on disk. InstallAsync performs no work
 * and finishes with one progress report. RegisterAsync reads the registration folder from the user
 * configuration held in _settings. It sleeps for any delays named in a "timeout" subfolder and
 * fails when a subfolder path contains "Error". It then rewrites the first matching XML
 * registration file, either setting its activation flag or updating or adding application entries
 * for a controller or a swappable. GetTargetPlatformCpu and ConvertContentType feed that update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using System.IO;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Test.Mock
{
    public class FileInstallLogic : IInstallLogic
    {
        /// <summary>
        /// The returned task has already finished when the method returns, and installerPath is
        /// never read. A null progress throws inside Report, so the task is faulted rather than the
        /// call throwing.
        /// </summary>
        public Task<InstallServiceResult> InstallAsync(string installerPath, IProgress<InstallProgressResult> progress)
        {
            // A TaskCompletionSource lets a Task be returned without an async method, and lets the
            // catch block store the exception in that task.
            var taskSource = new TaskCompletionSource<InstallServiceResult>();
            var progressResult = new InstallProgressResult();

            try
            {
                // Progress jumps straight to 100 in a single report. The result object keeps all
                // its default property values.
                double percentCompleted = 100;
                var installResult = new InstallServiceResult();

                progressResult.PercentCompletedValue = percentCompleted;
                progressResult.State = InstallProgressState.Installing;
                progress.Report(progressResult);

                taskSource.SetResult(installResult);
            }
            catch (Exception exception)
            {
                // The exception surfaces to the caller only when the returned task is awaited or
                // its Result is read.
                taskSource.SetException(exception);
            }

            return taskSource.Task;
        }

        /// <summary>
        /// Only the first registration file whose path contains the platform id, less its first
        /// four characters, is updated. Later matching files are left untouched.
        /// </summary>
        public async Task<InstallServiceResult> RegisterAsync(string platformId, string applicationName, Version version, string manufacturer, DateTime installedDate, string contentType, string contentId, Data[] contentDetails, IProgress<InstallProgressResult> progress)
        {
            // Task.Delay(0) returns a task that has already completed, so the code after this
            // await keeps running on the calling thread without yielding.
            await Task.Delay(0);

            // Used as a one-shot result holder. A matching file sets its result inside the loop,
            // and the fallback after the loop only fills it if nothing did.
            var taskSource = new TaskCompletionSource<InstallServiceResult>();
            var progressResult = new InstallProgressResult();
            try
            {
                var currentInstaller = contentType;
                InstallServiceResult installResult = new InstallServiceResult();
                // Rises by one for each file examined, not by a share of the total. With three
                // files and a match on the second, the reports read 0, 1, 2 and then 2 again.
                var percentCompleted = 0.0;

                progressResult.PercentCompletedValue = percentCompleted;
                progressResult.State = InstallProgressState.Staging;
                progress.Report(progressResult);
                
                // Read from user-scope configuration. The path both locates the registration files
                // and holds the control subfolders checked below.
                var registrationFileLocation = _settings.GetValue("PlatformRegistrationFileRepository");

                var fileToolkit = new FileToolkit();
                // The file list is taken before any timeout sleeps, so files added during the
                // delays are not seen.
                var filenames = fileToolkit.ListFilenamesInDirectory(registrationFileLocation);

                // Each file in the "timeout" subfolder adds a delay of as many seconds as its name
                // without the extension. For example, "5.txt" and "3.txt" give 8 seconds in
                // sequence. A name that is not an integer fails TryParse, leaves sleep at 0, and
                // adds no delay.
                if (Directory.Exists(Path.Combine(registrationFileLocation, "timeout")))
                {
                    var previousOperations = Directory.GetFiles(Path.Combine(registrationFileLocation, "timeout"));

                    foreach (var previousOperation in previousOperations)
                    {
                        var sleep = 0;
                        Int32.TryParse(Path.GetFileNameWithoutExtension(previousOperation), out sleep);
                        Console.WriteLine($"Sleeping for {sleep} seconds");
                        await Task.Delay(sleep * 1000);
                    }
                }

                // GetDirectories returns full paths, so the case-sensitive "Error" test also
                // covers the repository path itself whenever any subfolder exists.
                if (Directory.GetDirectories(registrationFileLocation).Any(folder=>folder.Contains("Error")))
                {
                    throw new InvalidDataException("Forced Exception in mock");
                }

                foreach (var filename in filenames)
                {
                    percentCompleted = percentCompleted + 1;
                    progressResult.PercentCompletedValue = percentCompleted;
                    progressResult.State = InstallProgressState.Staging;
                    progress.Report(progressResult);

                    // Remove(0, 4) drops the first four characters, so "ABCD1234" matches file
                    // paths containing "1234". A platformId shorter than four characters throws
                    // ArgumentOutOfRangeException, which faults the result. Contains is an
                    // ordinal, case-sensitive comparison.
                    if (filename.Contains(platformId.Remove(0, 4)))
                    {
                        var registrationFile = XmlToolkit.ConvertXmlToObject<RegistrationFile>(fileToolkit.ReadFileContents(filename));

                        // Activation only sets the flag and writes the file back. Application
                        // lists are left as they are.
                        if (contentType == "Activation")
                        {
                            registrationFile.RegistrationFlag = true;

                            var writeActivationData = XmlToolkit.ConvertObjectToXml<RegistrationFile>(registrationFile);
                            File.WriteAllText(filename, writeActivationData);

                            progressResult.PercentCompletedValue = percentCompleted;
                            progressResult.State = InstallProgressState.Staging;
                            progress.Report(progressResult);

                            // The file has already been rewritten at this point. The break below
                            // then skips every remaining file.
                            taskSource.SetResult(new InstallServiceResult() { IsSuccessful = true, RegistrationFile = registrationFile });

                        }
                        else
                        {
                            var targetCpu = string.Empty;
                            var updateApplications = new List<Application>();
                            var applicationUpdated = false;

                            var contentApplicationId = contentId;
                            // "TREX_AB12_01" yields "AB12", which differs from the content id, so
                            // it takes the swappable path. An id without "TREX_" comes back
                            // unchanged and selects the controller's own applications.
                            targetCpu = GetTargetPlatformCpu(contentApplicationId);

                            if (targetCpu == contentApplicationId) // = controller  
                            {
                                updateApplications = registrationFile.Software.Applications;
                            }
                            else if (targetCpu != contentApplicationId) // = swappable  
                            {
                                // Only swappables whose serial number starts with the
                                // four-character CPU code qualify. The loop breaks after the first
                                // one, so only that swappable's list is edited. applicationUpdated
                                // marks the swappable path for the naming rules below.
                                var swappables = registrationFile.Swappables.Where(sw => sw.SerialNumber.StartsWith(targetCpu)).ToList();

                                foreach (var swappable in swappables)
                                {
                                    updateApplications = swappable.Applications;
                                    applicationUpdated = true;
                                    break;
                                }
                            }

                            var updateApplication = new Common.DataTransferObjects.Application();

                            // Entries are matched on exact Id equality. They are objects inside
                            // registrationFile's lists, so edits through updateApplications reach
                            // the data that gets serialized.
                            var applications = updateApplications.Where(application => application.Id == contentApplicationId).ToList();

                            if (applications.Count > 0)
                            {
                                foreach (var tempApplication in applications)
                                {
                                    var idx = updateApplications.IndexOf(tempApplication);
                                    if (idx != -1)
                                    {
                                        // Swappable entries keep their existing name. Only
                                        // controller entries take applicationName.
                                        if (!applicationUpdated)
                                        {
                                            updateApplications[idx].Name = applicationName;
                                        }
                                        // The date is converted to UTC and then formatted with the
                                        // sortable "s" pattern, which is yyyy-MM-ddTHH:mm:ss with
                                        // no offset suffix.
                                        updateApplications[idx].InstalledDate = installedDate.ToUniversalTime().ToString("s");
                                        updateApplications[idx].Version = version.ToString();
                                        // ConvertContentType throws FormatException for a content
                                        // type it does not list. That throw is caught below and
                                        // faults the whole registration.
                                        updateApplications[idx].Type = ConvertContentType(currentInstaller);
                                        updateApplications[idx].Publisher = manufacturer;

                                        updateApplication = updateApplications[idx];
                                        Console.WriteLine("Updating : " + contentApplicationId);
                                    }
                                }
                            }
                            else
                            {
                                // A controller gets a single new entry that carries
                                // applicationName.
                                if (!applicationUpdated)
                                {
                                    updateApplication.Id = contentApplicationId;
                                    updateApplication.Name = applicationName;
                                    updateApplication.InstalledDate = installedDate.ToUniversalTime().ToString("s");
                                    updateApplication.Version = version.ToString();
                                    updateApplication.Type = ConvertContentType(currentInstaller);
                                    updateApplication.Publisher = manufacturer;

                                    Console.WriteLine("Registering : " + contentApplicationId);
                                    updateApplications.Add(updateApplication);
                                }
                                else
                                {
                                    // A swappable with no entry for the id gets two entries with
                                    // the same Id, named HornetFirmware and PicFirmware, and
                                    // otherwise identical fields.
                                    updateApplication.Id = contentApplicationId;
                                    updateApplication.Name = "HornetFirmware";
                                    updateApplication.InstalledDate = installedDate.ToUniversalTime().ToString("s");
                                    updateApplication.Version = version.ToString();
                                    updateApplication.Type = ConvertContentType(currentInstaller);
                                    updateApplication.Publisher = manufacturer;

                                    Console.WriteLine("Registering : " + contentApplicationId);
                                    updateApplications.Add(updateApplication);

                                    updateApplication = new Common.DataTransferObjects.Application();
                                    updateApplication.Id = contentApplicationId;
                                    updateApplication.Name = "PicFirmware";
                                    updateApplication.InstalledDate = installedDate.ToUniversalTime().ToString("s");
                                    updateApplication.Version = version.ToString();
                                    updateApplication.Type = ConvertContentType(currentInstaller);
                                    updateApplication.Publisher = manufacturer;

                                    Console.WriteLine("Registering : " + contentApplicationId);
                                    updateApplications.Add(updateApplication);
                                }
                                

                                updateApplications = updateApplications.Distinct().ToList();
                            }

                            // The whole registration file is serialized again, so every change
                            // made through the shared application lists is written in place.
                            var writeData = XmlToolkit.ConvertObjectToXml<RegistrationFile>(registrationFile);
                            File.WriteAllText(filename, writeData);

                            progressResult.PercentCompletedValue = percentCompleted;
                            progressResult.State = InstallProgressState.Staging;
                            progress.Report(progressResult);

                            taskSource.SetResult(new InstallServiceResult() { IsSuccessful = true, RegistrationFile = registrationFile });
                        }

                        break;
                    }
                }

                // TrySetResult is needed because a matched file has already set the result, and a
                // second SetResult would throw InvalidOperationException.
                taskSource.TrySetResult(installResult);
            }
            catch (Exception exception)
            {
                // Catches the forced "Error" exception along with XML, IO, parsing and argument
                // failures from the steps above.
                taskSource.SetException(exception);
            }

            // Blocks until the source completes. A stored exception is rethrown wrapped in an
            // AggregateException. If no file matched, the result is an empty InstallServiceResult.
            return taskSource.Task.Result;

        }

        /// <summary>
        /// For DD content, the known keys are collapsed into three details. For example, DeviceType
        /// "X" with DeviceRevision "3" gives DeviceModelInfo "X Rev 3", and missing keys leave
        /// empty parts such as " Rev ". For any other type, each pair is copied as it is. A null
        /// data array throws ArgumentNullException in ToList.
        /// </summary>
        private ContentDetail[] FetchContentDetails(Data[] data, ContentType contentType)
        {
            var contentDetails = new List<ContentDetail>();

            if (contentType == ContentType.DD)
            {
                var DdRevision = string.Empty;
                var DeviceType = string.Empty;
                var DeviceRevision = string.Empty;
                var ProtocolName = string.Empty;
                var ProtocolRevision = string.Empty;

                // When a key repeats, the later value replaces the earlier one, and keys not
                // listed here are ignored.
                foreach (var item in data.ToList())
                {
                    switch (item.Key)
                    {
                        case "DdRevision":
                            DdRevision = item.Value;
                            break;

                        case "DeviceType":
                            DeviceType = item.Value;
                            break;

                        case "DeviceRevision":
                            DeviceRevision = item.Value;
                            break;

                        case "ProtocolName":
                            ProtocolName = item.Value;
                            break;

                        case "ProtocolRevision":
                            ProtocolRevision = item.Value;
                            break;

                        default:
                            break;
                    }
                }
                
                contentDetails = new List<ContentDetail>()
                {
                    new ContentDetail(){ Key="DdRevision", Value =  DdRevision},
                    new ContentDetail(){Key="DeviceModelInfo", Value = DeviceType + " Rev " + DeviceRevision},
                    new ContentDetail(){Key="Protocol", Value = ProtocolName + " " + ProtocolRevision }
                };

                return contentDetails.ToArray();
            }
            else
            {
                foreach (var item in data.ToList())
                {
                    contentDetails.Add(new ContentDetail() { Key = item.Key, Value = item.Value });
                }

                return contentDetails.ToArray();
            }
        }

        /// <summary>
        /// Formats the result as "Name (Id)", for example "X (17)". Missing keys leave empty parts,
        /// giving " ()" when neither key is present, and a repeated key keeps its last value.
        /// </summary>
        private string FetchDDManufacturer(Data[] data)
        {
            var name = string.Empty;
            var id = string.Empty;

            foreach (var item in data.ToList())
            {
                switch (item.Key)
                {
                    case "ManufacturerId":
                        id = item.Value;
                        break;

                    case "ManufacturerName":
                        name = item.Value;
                        break;

                    default:
                        break;
                }
            }

            return $"{name} ({id})";
        }

        /// <summary>
        /// Contains finds "TREX_" anywhere in the id, but the four characters are always taken from
        /// index 5. An id shorter than nine characters that contains the marker throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetTargetPlatformCpu(string contentId)
        {
            if (contentId.Contains("TREX_"))
            {
                return contentId.Substring(5, 4);
            }
            else
            {
                return contentId;
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive. "PdfFiles" maps to Documentation, and both "Help"
        /// and "Media" map to Media.
        /// </summary>
        private ContentType ConvertContentType(string contentType)
        {
            switch (contentType)
            {
                case "Application":
                    return ContentType.Application;
                case "DD":
                    return ContentType.DD;
                case "Firmware":
                    return ContentType.Firmware;
                case "OS":
                    return ContentType.OS;
                case "Media":
                    return ContentType.Media;
                case "PdfFiles":
                    return ContentType.Documentation;
                case "KBA":
                    return ContentType.Knowledgebase;
                case "License":
                    return ContentType.LicenseFile;
                case "Help":
                    return ContentType.Media;
                case "Activation":
                    return ContentType.ActivationFile;
                case "RegistrationFile":
                    return ContentType.RegistrationFile;
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Created for each instance and read only by RegisterAsync, to locate the registration
        /// file repository.
        /// </summary>
        private readonly ISettings _settings = new AppConfigSettings(Velledex.InPlant.Common.Configurations.Configuration.User);
        
    }
}
