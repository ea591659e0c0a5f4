using System;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Interfaces;

namespace Velledex.PlatformComm.Host
{
    /// <summary>
    /// The PlatformComm host: builds messaging, the large data transfer and the enrollment as
    /// their bootstrappers build them, then holds the lock that PlatCommLauncher waits for until it
    /// is stopped (Ctrl+C).
    /// </summary>
    public static class Program
    {
        private static readonly ILog Log = LogManager.Logger;

        public static void Main()
        {
            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            // The broker comes first: the large data transfer and the request receivers resolve
            // it, and the message storage manager it starts opens the platform's connections.
            Start("messaging on exchange port " + MessagingBootstrapper.GetExchangePort(),
                () => MessagingBootstrapper.BuildMessageBrokerService());
            var ldtBootstrapper = new LdtBootstrapper();
            var ldtStarted = Start("large data transfer server", ldtBootstrapper.Bootstrap);
            IDisposable enrollmentManager = null, localEnrollment = null, serverEnrollment = null;
            Start("enrollment manager", () => enrollmentManager = EnrollmentBootstrapper.BuildEnrollmentManager());
            Start("local enrollment server", () => localEnrollment = EnrollmentBootstrapper.BuildLocalEnrollmentRequestReceiver());
            Start("server enrollment server", () => serverEnrollment = EnrollmentBootstrapper.BuildServerEnrollmentRequestReceiver());

            using (NamedLock.Create(PlatCommLauncher.PlatCommInitializedMutexName))
            {
                Log.Info("PlatformComm host: initialized");
                stopped.WaitOne();
            }

            foreach (var part in new[] { serverEnrollment, localEnrollment, enrollmentManager, ldtStarted ? ldtBootstrapper : null,
                MessagingBootstrapper.BuildMessageStorageManager(), MessagingBootstrapper.BuildMessageBrokerService() })
            {
                if (part != null)
                {
                    part.Dispose();
                }
            }

            Log.Info("PlatformComm host: stopped");
        }

        /// <summary>
        /// What talks to the client processes over shared memory needs a 32-bit Windows process:
        /// elsewhere the part that needs it stays out and the host runs without it.
        /// </summary>
        private static bool Start(string part, Action start)
        {
            try
            {
                start();
                Log.Info("PlatformComm host: {0} started", part);
                return true;
            }
            catch (PlatformNotSupportedException ex)
            {
                Log.Warn("PlatformComm host: {0} needs the shared-memory transport to the client processes, which cannot run here: {1}", part, ex.Message);
                return false;
            }
        }
    }
}
