using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    ///     Provides construction of request specifiers used to initiate calls for upgrade.
    /// </summary>
    public static class UpgradeSpecifierBuilder
    {
        /// <summary>
        /// Set once by the static constructor; every builder except BuildSyncSystemTime sends this
        /// path to the receiver as its working folder.
        /// </summary>
        private static readonly string TempFolder;

        #region Constructors

        static UpgradeSpecifierBuilder()
        {
            // If any registry read here throws, the type initializer fails and every later call on
            // this class throws TypeInitializationException.
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, false))
            {
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    // On Windows CE the folder is used exactly as stored: environment variables
                    // are not expanded and the directory is not created.
                    TempFolder = settings.ReadValue<string>(@"003952BD-9FD4-0777-B962-183242C8598B", "TempFolder");
                }
                else
                {
                    // On desktop platforms environment variables in the stored path are expanded,
                    // and the folder is created below if it does not exist.
                    TempFolder = settings.ReadValue<string>(@"8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", "TempFolder").ExpandEnvironmentVariables();

                    if (!Directory.Exists(TempFolder))
                    {
                        Directory.CreateDirectory(TempFolder);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a request specifier that initiates the browsing process for upgrade.
        /// </summary>
        /// <param name="connectionType">Request connection type. Default is all.</param>
        /// <param name="platformName">Request destination platform name.</param>
        /// <returns>An instance of <see cref="RequestSpecifier"/> for resource Browse topic.</returns>
        public static RequestSpecifier<UpgradeTopicData> BuildBrowse(
            String platformName,
            RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.All)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            // Every request goes to the application "UPGRADE_RECEIVER" on the named platform. An
            // empty name is not rejected here, only null.
            var pi = new PlatformId(platformName);
            var ai = new ApplicationId("UPGRADE_RECEIVER");
            var ep = new EndPoint(pi, ai);

            // Browse is the only request with an explicit 20000 timeout value; the others use the
            // default of the RequestSpecifier constructor.
            var requestSpecifier = new RequestSpecifier<UpgradeTopicData>(
                new Topic<string>("BROWSE"),
                new TopicData<UpgradeTopicData>(new UpgradeTopicData() {
                    WorkingFolder = TempFolder
                }),
                ep,
                new UserContext(),
                connectionType,
                20000)
                {
                    // Browse is delivered as MultiPlatform, while the install, update, uninstall
                    // and registration requests are delivered as ObjectPerPlatform.
                    DeliveryType = RequestDeliveryType.MultiPlatform
                };

            return requestSpecifier;
        }

        /// <summary>
        /// Builds a request specifier that initiates the installation process.
        /// </summary>
        /// <param name="platformName">Request destination platform name.</param>
        /// <param name="contentsToInstall">Contents to be installed.</param>
        /// <param name="connectionType">Request connection type. Default is all.</param>
        /// <returns>An instance of <see cref="RequestSpecifier"/> for resource Install topic.</returns>
        public static RequestSpecifier<UpgradeTopicData> BuildInstall(
            String platformName,
            String[] contentsToInstall,
            RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.All)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            // An empty array is accepted and sent as it is; only null is rejected.
            if (contentsToInstall == null)
            {
                throw new ArgumentNullException("contentsToInstall");
            }

            var pi = new PlatformId(platformName);
            var ai = new ApplicationId("UPGRADE_RECEIVER");
            var ep = new EndPoint(pi, ai);

            var requestSpecifier = new RequestSpecifier<UpgradeTopicData>(
                new Topic<string>("INSTALL"),
                new TopicData<UpgradeTopicData>(new UpgradeTopicData
                {
                    ContentsToInstall = contentsToInstall,
                    WorkingFolder = TempFolder
                }),
                ep,
                new UserContext(),
                connectionType)
                {
                    DeliveryType = RequestDeliveryType.ObjectPerPlatform
                };

            return requestSpecifier;
        }

        /// <summary>
        /// Builds a request specifier that initiates the update process.
        /// </summary>
        /// <param name="platformName">Request destination platform name.</param>
        /// <param name="contentsToUpdate">Content to be updated.</param>
        /// <param name="connectionType">Request connection type. Default is all.</param>
        /// <returns>An instance of <see cref="RequestSpecifier"/> for resource Update topic.</returns>
        public static RequestSpecifier<UpgradeTopicData> BuildUpdate(
            String platformName,
            String[] contentsToUpdate,
            RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.All)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            if (contentsToUpdate == null)
            {
                throw new ArgumentNullException("contentsToUpdate");
            }

            var pi = new PlatformId(platformName);
            var ai = new ApplicationId("UPGRADE_RECEIVER");
            var ep = new EndPoint(pi, ai);

            var requestSpecifier = new RequestSpecifier<UpgradeTopicData>(
                new Topic<string>("UPDATE"),
                new TopicData<UpgradeTopicData>(new UpgradeTopicData
                {
                    ContentsToInstall = contentsToUpdate,
                    WorkingFolder = TempFolder
                }),
                ep,
                new UserContext(),
                connectionType)
                {
                    DeliveryType = RequestDeliveryType.ObjectPerPlatform
                };

            return requestSpecifier;
        }

        /// <summary>
        /// Builds a request specifier that initiates the uninstallation process.
        /// </summary>
        /// <param name="platformName">Request destination platform name.</param>
        /// <param name="contentsToUninstall">Content to be uninstalled.</param>
        /// <param name="connectionType">Request connection type. Default is all.</param>
        /// <returns>An instance of <see cref="RequestSpecifier"/> for resource Uninstall topic.</returns>
        public static RequestSpecifier<UpgradeTopicData> BuildUninstall(
            String platformName,
            String[] contentsToUninstall,
            RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.All)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            if (contentsToUninstall == null)
            {
                throw new ArgumentNullException("contentsToUninstall");
            }

            var pi = new PlatformId(platformName);
            var ai = new ApplicationId("UPGRADE_RECEIVER");
            var ep = new EndPoint(pi, ai);

            var requestSpecifier = new RequestSpecifier<UpgradeTopicData>(
                new Topic<string>("UNINSTALL"),
                new TopicData<UpgradeTopicData>(new UpgradeTopicData
                {
                    ContentsToUninstall = contentsToUninstall,
                    WorkingFolder = TempFolder
                }),
                ep,
                new UserContext(),
                connectionType)
                {
                    DeliveryType = RequestDeliveryType.ObjectPerPlatform
                };

            return requestSpecifier;
        }

        /// <summary>
        /// Builds a request specifier that activates the platform prior to processing the Upgrade.
        /// </summary>
        /// <param name="platformName">Request destination platform name.</param>
        /// <param name="isRegistered">True if already registered with the Upgrade Server. Otherwise false.</param>
        /// <param name="connectionType">Request connection type. Default is all.</param>
        /// <returns>An instance of <see cref="RequestSpecifier"/> for resource Registration topic.</returns>
        public static RequestSpecifier<UpgradeTopicData> BuildActivate(
            String platformName,
            Boolean isRegistered,
            RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.All)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            var pi = new PlatformId(platformName);
            var ai = new ApplicationId("UPGRADE_RECEIVER");
            var ep = new EndPoint(pi, ai);

            // The isRegistered flag is passed through unchanged for the receiver to act on.
            var requestSpecifier = new RequestSpecifier<UpgradeTopicData>(
                new Topic<string>("REGISTRATION"),
                new TopicData<UpgradeTopicData>(new UpgradeTopicData
                {
                    IsRegistered = isRegistered,
                    WorkingFolder = TempFolder
                }),
                ep,
                new UserContext(),
                connectionType)
                {
                    DeliveryType = RequestDeliveryType.ObjectPerPlatform
                };

            return requestSpecifier;
        }

        /// <summary>
        ///     Builds a request specifier that sync system time.
        /// </summary>
        /// <param name="platformName">Request destination platform name.</param>
        /// <param name="syncHost">Update Server address to sync time with.</param>
        /// <param name="connectionType">Request connection type. Default is all.</param>
        /// <returns>An instance of <see cref="RequestSpecifier{T}"/> for system time sync.</returns>
        public static RequestSpecifier<UpgradeTopicData> BuildSyncSystemTime(
            String platformName,
            String syncHost,
            RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.All)
        {
            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            var pi = new PlatformId(platformName);
            var ai = new ApplicationId("UPGRADE_RECEIVER");
            var ep = new EndPoint(pi, ai);

            // The time sync request carries no working folder and leaves DeliveryType at its
            // default. A null syncHost is not rejected.
            var requestSpecifier = new RequestSpecifier<UpgradeTopicData>(
                new Topic<string>("SYSTEMTIMESYNC"),
                new TopicData<UpgradeTopicData>(new UpgradeTopicData
                {
                    SyncHost = syncHost
                }),
                ep,
                new UserContext(),
                connectionType);

            return requestSpecifier;
        }

        #endregion
    }
}
