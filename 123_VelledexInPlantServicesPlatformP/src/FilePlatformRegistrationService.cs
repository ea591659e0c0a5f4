/*
 * Reads a registration file from a folder named in the user app settings and returns it as the
 * registration result. GenerateRegistrationFileAsync does all its work on a task started with the
 * caller's cancellation token. That task lists the folder and keeps the file whose name contains
 * the adjusted platform id. An optional delay subfolder makes it sleep first. It then deserializes
 * the XML and reports ten progress steps. Every outcome, including exceptions, is wrapped into one
 * PlatformRegistrationServiceResult that the caller gets after the task completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using System.Threading;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService.Test.Mock
{
    public class FilePlatformRegistrationService : IPlatformRegistrationService
    {
        /// <summary>
        /// Returns the result built inside the worker task. If the token is cancelled before that
        /// task starts, the await throws instead of returning. Failures inside the task are caught
        /// and reported through IsSuccessful and ExceptionMessage rather than thrown.
        /// </summary>
        public async Task<PlatformRegistrationServiceResult> GenerateRegistrationFileAsync(PlatformRegistrationServiceSpecifierBase specifier, CancellationToken cancellationToken, IProgress<RegistrationProgressResult> progress)
        {
            // Assigned by the worker lambda, so it only holds a value once waitTask has completed.
            PlatformRegistrationServiceResult result = null;

            // Actual task
            var waitTask = Task.Factory.StartNew(() =>
            {
                RegistrationFile rf = null;
                bool isSuccessful = true;
                string error = "";
                try
                {
                    ISettings settings = new AppConfigSettings(Configuration.User);
                    // The folder path comes from a user-scoped setting, and each file listed there
                    // is a candidate registration file.
                    string fileLoc = settings.GetValue("PlatformRegistrationFileRepository");
                    FileToolkit f = new FileToolkit();
                    List<string> filenames = f.ListFilenamesInDirectory(fileLoc);
                    // An empty folder is reported as the platform not being connected. rf stays
                    // null and the progress loop below still runs.
                    if (filenames.Count == 0)
                    {
                        isSuccessful = false;
                        error = string.Format("Platform {0} is not connected.", specifier.PlatformId);
                    }
                    else
                    {
                        foreach (string file in filenames)
                        {
                            // The id has "Trex" replaced by "2101" before matching, so an id
                            // "Trex-7" matches names containing "2101-7".
                            String spid = specifier.PlatformId.Replace("Trex", "2101");
                            // Matching is a plain substring test on the listed name. When several
                            // files match, the last one read wins because rf is overwritten.
                            if (file.Contains(spid))
                            {
                                // An optional subfolder named after the adjusted id adds delay.
                                // Each file in it is read as a number of seconds, and the sleeps
                                // add up.
                                if (Directory.Exists(Path.Combine(fileLoc, spid)))
                                {
                                    
                                    foreach (var delayFile in Directory.GetFiles(Path.Combine(fileLoc, spid)))
                                    {
                                        int delaySeconds = 0;
                                        // TryParse leaves delaySeconds at 0 for a non-numeric
                                        // name, so "5.txt" sleeps 5 seconds and "abc.txt" does not
                                        // sleep.
                                        int.TryParse(Path.GetFileNameWithoutExtension(delayFile),out delaySeconds);
                                        Console.WriteLine("Sleeping for " + delaySeconds + " seconds");
                                        System.Threading.Thread.Sleep(delaySeconds * 1000);
                                    }      
                                }

                                

                                // A failure while reading or converting the XML jumps to the catch
                                // below.
                                rf = f.ReadFileContents(file).ConvertXmlToObject<RegistrationFile>();
                            }
                            
                        }
                    }


                    // Files exist but none matched the id, which is reported differently from the
                    // empty-folder case.
                    if (filenames.Count > 0 && rf == null)
                    {
                        isSuccessful = false;
                        error = string.Format("No registration file found for platform {0}.", specifier.PlatformId);
                    }

                    // Reports ten steps from 10 to 100, each after a 500 ms sleep, about five
                    // seconds in all. The state is Initial at 10, Running from 20 to 90 and
                    // Completed at 100, and the loop runs even when isSuccessful is already false.
                    for (int a = 10; a <= 100; a += 10)
                    {
                        var resultset = new RegistrationProgressResult
                        {
                            PercentCompletedValue = a
                        };
                        if (a == 10)
                        {
                            resultset.State = PlatformRegistrationServiceState.Initial;

                        }
                        else if (a == 100)
                        {
                            resultset.State = PlatformRegistrationServiceState.Completed;
                        }
                        else
                        {
                            resultset.State = PlatformRegistrationServiceState.Running;
                        }
                            
                        System.Threading.Thread.Sleep(500);

                        // A null progress throws here, and the catch turns that into a failed
                        // result.
                        progress.Report(resultset);
                    }


                }
                catch (Exception ex)
                {
                    // The stack trace is appended straight after the message with no separator. rf
                    // keeps whatever was parsed before the exception.
                    error = ex.Message + ex.StackTrace;
                    isSuccessful = false;
                }

                result = new PlatformRegistrationServiceResult
                {
                   RegistrationFile = rf,
                    IsSuccessful = isSuccessful,
                    ExceptionMessage = error
                };

            }, cancellationToken);

            await waitTask;

            return result;
        }
    }
}
