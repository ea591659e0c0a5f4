using System;
using System.IO;
using Microsoft.Win32;
using Velledex.PlatformComm.Host;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Xunit;

namespace Velledex.Tests.PlatformCommRequests
{
    /// <summary>
    /// The PlatformComm host's message broker, built by its bootstrapper over a message storage and
    /// an enrollment storage in a temp folder; the host reads both files from its registry
    /// settings. The broker's shared-memory transport to client processes needs a 32-bit Windows
    /// process, so it is the one part left out, as in the host's own start here.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        internal const string Root = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HCP\Velledex_Process_Management\PlatformCommunications\";
        private const string MessageStorage = Root + "00169CE1-2841-0777-AEDC-CBC70800783D";
        private const string EnrollmentStorage = Root + "008C00D4-DE71-0777-8D91-D92B8D6E4C4A";

        private readonly object _messageStorageFile = Registry.GetValue(MessageStorage, "MessageStorageDbFile", null);
        private readonly object _enrollmentStorageFile = Registry.GetValue(EnrollmentStorage, "EnrollmentStorageDbFile", null);

        public HostFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "platcomm-host-" + Guid.NewGuid().ToString("N"));
            Registry.SetValue(MessageStorage, "MessageStorageDbFile", Path.Combine(Folder, "Messages.db"));
            Registry.SetValue(EnrollmentStorage, "EnrollmentStorageDbFile", Path.Combine(Folder, "Enrollment.db"));
            Directory.CreateDirectory(Folder);

            try
            {
                MessagingBootstrapper.BuildMessageBrokerService();
            }
            catch (PlatformNotSupportedException)
            {
            }

            Broker = MessagingBootstrapper.BuildMessageBrokerService();
        }

        public string Folder { get; private set; }

        public IMessageBrokerService Broker { get; private set; }

        public void Dispose()
        {
            Restore(MessageStorage, "MessageStorageDbFile", _messageStorageFile);
            Restore(EnrollmentStorage, "EnrollmentStorageDbFile", _enrollmentStorageFile);
            // The storages stay open in the broker for the rest of the process; this system lets
            // their files go all the same.
            Directory.Delete(Folder, true);
        }

        internal static void Restore(string key, string name, object value)
        {
            if (value != null)
            {
                Registry.SetValue(key, name, value);
                return;
            }

            using (var subKey = Registry.LocalMachine.OpenSubKey(key.Substring(@"HKEY_LOCAL_MACHINE\".Length), true))
            {
                subKey.DeleteValue(name, false);
            }
        }
    }

    [CollectionDefinition("PlatformComm host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
