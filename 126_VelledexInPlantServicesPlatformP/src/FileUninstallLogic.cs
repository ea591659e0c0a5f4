using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Test.Mock
{
    /// <summary>
    /// Uninstalls from a platform that is a registration file in the folder the
    /// PlatformRegistrationFileRepository setting names (the file of platform "Trex-07" is the one
    /// whose name holds "2101-07"): uninstalling removes the applications from that file.
    /// </summary>
    public class FileUninstallLogic : IUninstallLogic
    {
        /// <summary>
        /// The file platform has nothing to run: the removal is reported done.
        /// </summary>
        public Task<UninstallServiceResult> Uninstall(string platformId, IEnumerable<string> applicationNames, IProgress<UninstallProgressResult> progress)
        {
            progress?.Report(new UninstallProgressResult { PercentCompletedValue = 100, State = UninstallProgressState.Completed });
            return Task.FromResult(new UninstallServiceResult { PlatformId = platformId, IsSuccessful = true });
        }

        /// <summary>
        /// Removes the named applications from the platform's registration file, from the
        /// controller and from its swappables, and returns the file as written.
        /// </summary>
        public Task<UninstallServiceResult> Register(string platformId, IEnumerable<string> applicationNames, IProgress<UninstallProgressResult> progress)
        {
            var result = new UninstallServiceResult { PlatformId = platformId };
            try
            {
                var folder = new AppConfigSettings(Configuration.User).GetValue("PlatformRegistrationFileRepository");
                var serialNumber = platformId.Replace("Trex", "2101");
                var fileName = Directory.GetFiles(folder).FirstOrDefault(file => Path.GetFileName(file).Contains(serialNumber));
                if (fileName == null)
                {
                    throw new FileNotFoundException(string.Format("Platform {0} is not connected.", platformId));
                }

                var names = new HashSet<string>(applicationNames);
                var registrationFile = new FileToolkit().ReadFileContents(fileName).ConvertXmlToObject<RegistrationFile>();
                var applicationLists = new List<List<Application>> { registrationFile.Software?.Applications };
                applicationLists.AddRange((registrationFile.Swappables ?? new List<Swappable>()).Select(swappable => swappable.Applications));
                foreach (var applications in applicationLists.Where(list => list != null))
                {
                    applications.RemoveAll(application => names.Contains(application.Id));
                }

                File.WriteAllText(fileName, registrationFile.ConvertObjectToXml());
                progress?.Report(new UninstallProgressResult { PercentCompletedValue = 100, State = UninstallProgressState.Completed });
                result.RegistrationFile = registrationFile;
                result.IsSuccessful = true;
            }
            catch (Exception exception)
            {
                result.ExceptionType = exception.GetType().Name;
                result.ExceptionMessage = exception.Message;
            }

            return Task.FromResult(result);
        }
    }
}
