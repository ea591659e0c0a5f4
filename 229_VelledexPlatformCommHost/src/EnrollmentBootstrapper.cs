/*
 * Lazily builds one shared instance each of the enrollment storage, info provider, manager, local
 * and server request receivers and resolver, caching each in a static field. Every builder takes
 * the same SyncObject lock, and because Monitor locks are reentrant the builders can call one
 * another on one thread. Building the manager first also builds the storage and info provider it
 * depends on. Every component receives the same IEnrollmentStorage, and the manager and the local
 * receiver share one info provider. The static constructor deletes the enrollment database file
 * before the first builder runs.
 */
using System.Threading;

using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Enrollment.Local;
using Velledex.PlatformComm.Enrollment.Local.DataProviders;
using Velledex.PlatformComm.Enrollment.Local.Management;
using Velledex.PlatformComm.Enrollment.Local.Storage;
using Velledex.PlatformComm.Enrollment.Server.Management;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;

namespace Velledex.PlatformComm.Host {
    /// <summary>
    /// Assumes that only EnrollmentManager instance is created.
    /// </summary>
    public static class EnrollmentBootstrapper {
        
        #region Constructors

        /// <summary>
        /// Runs once, before the first access to any member of this class, so the file at
        /// EnrollmentStorage.EnrollmentStorageDbFile is removed before BuildEnrollmentStorage can
        /// create an EnrollmentStorage.
        /// </summary>
        static EnrollmentBootstrapper() {
            if (System.IO.File.Exists(EnrollmentStorage.EnrollmentStorageDbFile)) {
                System.IO.File.Delete(EnrollmentStorage.EnrollmentStorageDbFile);
            }
        }
        
        #endregion

        #region Methods
        
        /// <summary>
        /// Creates and registers an instance of EnrollmentManager
        /// </summary>
        /// <returns>New instance of EnrollmentManager.</returns>
        public static EnrollmentManager BuildEnrollmentManager() {
            // Later calls return the cached manager. The first call builds the info provider (and,
            // through it, the storage), the request sender and the connected-platforms wrapper.
            lock (SyncObject) {
                if (_enrollmentManager == null) {
                    var enrollmentInfoProvider = BuildEnrollmentInfoProvider();
                    var enrollmentRequestSender = new EnrollmentRequestSender(enrollmentInfoProvider);
                    Thread.Sleep(0);
                    // Takes MessagingBootstrapper's own lock while this class's lock is held, and
                    // yields the same MMF connected-platforms service instance that the messaging
                    // stack uses.
                    var connectedPlatformsBase = new Velledex.PlatformComm.Interfaces.Enrollment.ConnectedPlatformsBase(MessagingBootstrapper.BuildMmfConnectedPlatformsService());
                    Thread.Sleep(0);
                    // The storage passed here is the instance BuildEnrollmentInfoProvider already
                    // cached above, so the manager and the info provider share it.
                    _enrollmentManager = new EnrollmentManager(enrollmentRequestSender, connectedPlatformsBase,
                        BuildEnrollmentStorage());
                    Thread.Sleep(0);
                }
                return _enrollmentManager;
            }
        }

        /// <summary>
        /// Creates and registers an instance of LocalEnrollmentRequestReceiver.
        /// </summary>
        /// <returns>New instance of LocalEnrollmentRequestReceiver.</returns>
        public static LocalEnrollmentRequestReceiver BuildLocalEnrollmentRequestReceiver() {
            lock (SyncObject) {
                if (_localEnrollmentRequestReceiver == null) {
                    var enrollmentInfoProvider = BuildEnrollmentInfoProvider();
                    // Reuses the cached info provider and storage, so this receiver shares the
                    // manager's provider and storage rather than creating its own.
                    _localEnrollmentRequestReceiver = new LocalEnrollmentRequestReceiver(
                        BuildEnrollmentStorage(), enrollmentInfoProvider, false);
                    Thread.Sleep(0);
                }
                return _localEnrollmentRequestReceiver;
            }
        }

        /// <summary>
        /// Creates and registers an instance of ServerEnrollmentRequestReceiver.
        /// </summary>
        /// <returns>New instance of ServerEnrollmentRequestReceiver.</returns>
        public static ServerEnrollmentRequestReceiver BuildServerEnrollmentRequestReceiver() {
            lock (SyncObject) {
                if (_serverEnrollmentRequestReceiver == null) {
                    // Unlike the local receiver, the server receiver is given only the shared
                    // storage and no info provider.
                    _serverEnrollmentRequestReceiver =
                        new ServerEnrollmentRequestReceiver(BuildEnrollmentStorage(), false);
                    Thread.Sleep(0);
                }
                return _serverEnrollmentRequestReceiver;
            }
        }

        /// <summary>
        /// Creates and registers an instance of EnrollmentResolver
        /// </summary>
        /// <returns>New instance of EnrollmentResolver.</returns>
        public static EnrollmentResolver BuildEnrollmentResolver() {
            lock (SyncObject) {
                if (_enrollmentResolver == null) {
                    _enrollmentResolver = new EnrollmentResolver(BuildEnrollmentStorage());
                    Thread.Sleep(0);
                }
                return _enrollmentResolver;
            }
        }

        /// <summary>
        /// The one EnrollmentStorage for the process. Every other builder here obtains storage
        /// through this method, so none creates a second instance.
        /// </summary>
        public static IEnrollmentStorage BuildEnrollmentStorage() {
            lock (SyncObject) {
                if (_enrollmentStorage == null) {
                    _enrollmentStorage = new EnrollmentStorage();
                    Thread.Sleep(0);
                }
                return _enrollmentStorage;
            }
        }

        public static IEnrollmentInfoProvider BuildEnrollmentInfoProvider() {
            lock (SyncObject) {
                if (_enrollmentInfoProvider == null) {
                    // Storage comes first because both the provider and the
                    // CommonEnrollmentDataProvider added below take it.
                    var enrollmentStorage = BuildEnrollmentStorage();
                    _enrollmentInfoProvider =
                        new EnrollmentInfoProvider(enrollmentStorage);
                    Thread.Sleep(0);
                    // The field is assigned before the data provider is added, but the lock keeps
                    // other threads from reading it until AddProvider has run. The field's
                    // concrete EnrollmentInfoProvider type is what exposes AddProvider.
                    _enrollmentInfoProvider.AddProvider(new CommonEnrollmentDataProvider(enrollmentStorage));
                    Thread.Sleep(0);
                }
                return _enrollmentInfoProvider;
            }
        }

        #endregion

        #region Fields

        private static IEnrollmentStorage _enrollmentStorage;
        private static EnrollmentResolver _enrollmentResolver;
        private static EnrollmentManager _enrollmentManager;
        private static LocalEnrollmentRequestReceiver _localEnrollmentRequestReceiver;
        private static ServerEnrollmentRequestReceiver _serverEnrollmentRequestReceiver;
        private static EnrollmentInfoProvider _enrollmentInfoProvider;
        private static readonly object SyncObject = new object();

        #endregion
    }
}
