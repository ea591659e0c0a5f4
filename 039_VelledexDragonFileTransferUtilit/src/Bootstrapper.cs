using System;
using System.Collections.Generic;
using Velledex.Dragon.FileTransferUtility.App.Api.Workflows;
using Velledex.InPlant.Common.Crypthography.RijndaelCrypthograpy;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using Ips = Velledex.InPlant.Services.IPS;
using Velledex.Dragon.FileTransferUtility.App.Api.Platforms;
using Velledex.Dragon.FileTransferUtility.App.Api.Plugins;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using PlatformServiceManager.Dragon;
using Velledex.InPlant.Services.IPS.ConnectionService.PlatComm;

namespace Velledex.Dragon.FileTransferUtility.App.Api
{
    /// <summary>
    /// Bootstrapper class to construct main application view-models
    /// </summary>
    public sealed class Bootstrapper : IDisposable, IFileTransferService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uniqueAppInstanceId">An unique string for launch UpgradeStudio</param>
        public Bootstrapper(string uniqueAppInstanceId)
        : this(uniqueAppInstanceId, p => { }, new LogMock())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uniqueAppInstanceId">An unique string for launch UpgradeStudio</param>
        /// <param name="progressNotifier">Process bar notifier object</param>
        /// <param name="log">Notifier object for pushing logs to UpgradeStudio</param>
        public Bootstrapper(string uniqueAppInstanceId, Action<ProgressResult> progressNotifier, ILog log)
        {
            // All three arguments are required; the one-argument constructor supplies a no-op
            // notifier and a logger that discards everything.
            if (uniqueAppInstanceId == null)
                throw new ArgumentNullException("uniqueAppInstanceId");

            if (progressNotifier == null)
                throw new ArgumentNullException("progressNotifier");

            if (log == null)
                throw new ArgumentNullException("log");

            _uniqueAppInstanceId = uniqueAppInstanceId;
            _progressNotifier = progressNotifier;
            _log = log;
        }


        #region IFileTransferService
        /// <summary>
        /// Returns an object that models the platform connectivity
        /// </summary>
        /// <returns>The platforms model</returns>
        public IPlatformsModel GetPlatformsModel()
        {
            // Created on first call only; later calls return the same model, so its connection
            // service and subscription exist once per bootstrapper.
            if (_platformsModel == null)
            {
                // Kept in a field so Dispose can release it; the enrollment service passed
                // alongside is not kept and is not disposed here.
                _connectionService = new Ips.ConnectionService.PlatComm.PlatformConnectionService(_uniqueAppInstanceId);
                _platformsModel = new PlatformsModel(_connectionService, new Ips.EnrollmentService.PlatComm.PlatformEnrollmentService(new Ips.ConnectionService.PlatComm.MockLogger(), _uniqueAppInstanceId), _log);
            }

            return _platformsModel;
        }

        /// <summary>
        /// Returns an IEnumerable list of all available IWorkflowModels
        /// </summary>
        /// <returns>An IEnumerable list of all available IWorkflowModels</returns>
        public IEnumerable<IWorkflowModel> GetWorkflows()
        {
            // Profiles whose files fail to decrypt or parse are already dropped by the loader, so
            // only readable profiles reach this loop.
            var profiles = GetProfiles();

            List<IWorkflowModel> result = new List<IWorkflowModel>();
            foreach (var profile in profiles)
            {
                // A profile whose plugin cannot be loaded is skipped silently, so the result may
                // hold fewer workflows than there are profiles, including none.
                try
                {
                    result.Add(GetWorkflow(profile));
                }
                catch (System.SystemException)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all profiles
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Profile> GetProfiles()
        {
            return ProfilesLoader.LoadProfiles();
        }

        /// <summary>
        /// Returns all profiles names
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetProfileNames()
        {
            return ProfilesLoader.QueryProfiles();
        }

        /// <summary>
        /// Returns a specific profile
        /// </summary>
        /// <param name="name">The name of the profile without its extention</param>
        /// <returns></returns>
        public Profile GetProfile(string name)
        {
            return ProfilesLoader.LoadProfile(name);
        }

        /// <summary>
        ///  Update the profile with the same user friendly name as the new profile
        /// </summary>
        /// <param name="targetProfile">The new profile</param>
        public void UpdateProfile(Profile targetProfile)
        {
            // The match is by user friendly name, not file name, so every profile file is loaded
            // and decrypted until one matches.
            var profilesNames = ProfilesLoader.QueryProfiles();
            foreach (var profileName in profilesNames)
            {
                Profile profile = null;
                try
                {
                    // Unreadable profile files are skipped rather than stopping the search.
                    profile = ProfilesLoader.LoadProfile(profileName);
                }
                catch (SystemException)
                {
                    continue;
                }

                // Only the first matching file is rewritten; if none matches, nothing is written
                // and no error is raised.
                if (profile.ProfileUserFriendlyName == targetProfile.ProfileUserFriendlyName)
                {
                    ProfilesLoader.UpdateProfile(profileName, targetProfile);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns an IWorkflowModel by a given Profile
        /// </summary>
        /// <param name="profile">The workflow's Profile</param>
        /// <returns></returns>
        public IWorkflowModel GetWorkflow(Profile profile)
        {
            // The plugin loader, platform service manager and runner are shared across every
            // workflow this bootstrapper creates.
            WorkflowBase wf = GetPluginLoader().LoadPlugin(profile, GetPsm());
            return new WorkflowModel(GetWorkflowRunner(), wf, profile);
        }

        /// <summary>
        /// Returns an IWorkflowModel by a given name
        /// </summary>
        /// <param name="name">The workflow name</param>
        /// <returns></returns>
        public IWorkflowModel GetWorkflow(string name)
        {
            // Unlike the Profile overload, failures loading the profile or plugin propagate to the
            // caller.
            var profile = ProfilesLoader.LoadProfile(name);
            WorkflowBase wf = GetPluginLoader().LoadPlugin(profile, GetPsm());
            return new WorkflowModel(GetWorkflowRunner(), wf, profile);
        }

        #endregion

        #region private

        private PluginLoader GetPluginLoader()
        {
            return _pluginLoader ?? (_pluginLoader = new PluginLoader());
        }

        private IPlatformServiceManager GetPsm()
        {
            return _psm ?? (_psm = new DragonPlatformServiceManager(_uniqueAppInstanceId));
        }

        private WorkflowRunner GetWorkflowRunner()
        {
            return _runner ?? (_runner = new WorkflowRunner(_progressNotifier, _log));
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        public void Dispose()
        {
            // Only objects that were actually created are disposed; the plugin loader, runner and
            // platforms model hold nothing released here.
            if (_psm != null)
            {
                _psm.Dispose();
            }

            if (_connectionService != null)
            {
                _connectionService.Dispose();
            }
        }
        #endregion

        #region private field

        private readonly string _uniqueAppInstanceId;
        private readonly Action<ProgressResult> _progressNotifier;
        private readonly ILog _log;

        private PluginLoader _pluginLoader;
        private WorkflowRunner _runner;
        private IPlatformsModel _platformsModel;
        private DragonPlatformServiceManager _psm;
        private Ips.ConnectionService.PlatComm.PlatformConnectionService _connectionService;

        #endregion
    }

    /// <summary>
    /// Logger mock
    /// </summary>
    public class LogMock : ILog
    {
        public void Debug(string format, params object[] args) { }
        public void Info(string format, params object[] args) { }
        public void Warn(string format, params object[] args) { }
        public void Error(string format, params object[] args) { }
    }
}
