using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    /// <summary>
    /// The large data transfer's session database as the host builds it: file sessions recorded
    /// in SQLite, so that a transfer goes on after a restart where it stopped.
    /// </summary>
    public class TransferSessionDatabaseTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ldt-" + Guid.NewGuid().ToString("N"));

        public TransferSessionDatabaseTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ASessionIsRecordedAndResumedAfterARestart()
        {
            var dbFile = Path.Combine(_folder, "sessions.db");
            var database = Open(dbFile);
            var session = ((FileDataTransferSessionFactory)database.Factory).Create("data.bin", _folder, DateTime.Now, "SRV", "APP");
            database.Database.Insert(session);
            session.AssignStorageSlotName("data.bin");
            session.Reserve(6);
            session.Write(0, new byte[] { 1, 2, 3 });
            database.Database.Dispose();

            database = Open(dbFile);
            var resumed = database.Database.GetSessions().Single();
            Assert.True(database.Database.Exists("data.bin", "SRV"));
            Assert.Equal("APP", resumed.SourceApp);
            Assert.True(resumed.IsReserved);
            Assert.Equal(6, resumed.BytesReserved);
            Assert.Equal(3, resumed.BytesWritten);

            Assert.Throws<InvalidOperationException>(() => resumed.Finish());
            resumed.Write(3, new byte[] { 4, 5, 6 });
            resumed.Finish();
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, File.ReadAllBytes(Path.Combine(_folder, "data.bin")));
            Assert.True(Open(dbFile).Database.GetSessions().Single().IsFinished);

            database.Database.Delete(resumed);
            Assert.False(database.Database.Exists("data.bin", "SRV"));
        }

        [Fact]
        public void AFailedExclusiveAccessLeavesTheDatabaseToOtherThreads()
        {
            var settings = new MemorySettings();
            settings.WriteValue("002C0022-2697-0777-8992-54600EED57BC", "IncomingFolder", SettingsValueKind.String, _folder);
            var database = Open(Path.Combine(_folder, "sessions.db"));
            var threadSafe = new CoarseGrainedThreadSafeSessionDatabase(settings, database.Database, database.Factory);

            Assert.Throws<NullReferenceException>(() => threadSafe.TryAcquireExclusiveAccess(null));
            Assert.True(Task.Run(() => threadSafe.GetSessionIds()).Wait(TimeSpan.FromSeconds(5)));
            database.Database.Dispose();
        }

        private static (SqliteDataTransferSessionDatabase Database, IDataTransferSessionFactory Factory) Open(string file)
        {
            var factory = new FileDataTransferSessionFactory(0);
            var database = new SqliteDataTransferSessionDatabase(file, factory);
            factory.ParentDatabase = database;
            return (database, factory);
        }
    }
}
