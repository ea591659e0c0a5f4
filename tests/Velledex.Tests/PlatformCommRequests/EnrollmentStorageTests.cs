using System;
using System.IO;
using System.Linq;
using Velledex.PlatformComm.Enrollment.Local;
using Velledex.PlatformComm.Enrollment.Local.Storage;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Interfaces.Requests;
using Xunit;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.Tests.PlatformCommRequests
{
    /// <summary>
    /// The enrollment storage the host opens from its settings, and the resolver over it.
    /// </summary>
    [Collection("PlatformComm host")]
    public class EnrollmentStorageTests
    {
        private readonly EnrollmentStorage _storage = new EnrollmentStorage();

        [Fact]
        public void ANewerRecordReplacesTheStateWhileItsDataIsMergedWhateverItsTime()
        {
            var id = NewId();
            var time = new DateTime(2020, 1, 1, 12, 0, 0);
            _storage.SetEnrollmentRecord(Record(id, EnrollmentState.Enrolled, time, "PLATFORM_ID", id, "A", "1", "B", "2"));

            _storage.SetEnrollmentRecord(Record(id, EnrollmentState.Locked, time.AddMinutes(-1), "A", "old", "C", "3"));
            var record = Single(id);
            Assert.Equal(EnrollmentState.Enrolled, record.State);
            Assert.Equal(new[] { "A=old", "B=2", "C=3", "PLATFORM_ID=" + id }, Pairs(record));

            _storage.SetEnrollmentRecord(Record(id, EnrollmentState.Locked, time.AddMinutes(1)));
            record = Single(id);
            Assert.Equal(EnrollmentState.Locked, record.State);
            Assert.Equal(time.AddMinutes(1), record.TimeStamp);
            Assert.Equal(4, record.Data.Values.Count);

            _storage.RemovePlatform(new PlatformId(id));
            Assert.Empty(_storage.GetEnrollmentRecords("PLATFORM_ID", id));
            Assert.DoesNotContain(_storage.GetEnrollmentRecords(), r => r.PlatformId.Id == id);
        }

        [Fact]
        public void AnAddedPlatformIsUnpairedAndLockingAndUnlockingMoveItsState()
        {
            var id = NewId();
            _storage.AddPlatform(new PlatformId(id));
            var added = _storage.GetEnrollmentRecords().Single(r => r.PlatformId.Id == id);
            Assert.Equal(EnrollmentState.Unpaired, added.State);
            Assert.Empty(added.Data.Values);

            System.Threading.Thread.Sleep(10);
            _storage.LockPlatform(new PlatformId(id));
            Assert.Equal(EnrollmentState.Locked, _storage.GetEnrollmentRecords().Single(r => r.PlatformId.Id == id).State);
        }

        [Fact]
        public void TheResolverFindsAddressesTopicsAndEnrolledPlatformsByTheirData()
        {
            var first = NewId();
            var second = NewId();
            var time = DateTime.Now;
            _storage.SetEnrollmentRecord(Record(first, EnrollmentState.Enrolled, time, "PLATFORM_ID", first,
                "IP_ADDRESSES", "10.1.2.3:5000;bad;10.1.2.4:x;10.1.2.5:5001;", "TOPICS", "App1:Status;App2:Alarm;broken;"));
            _storage.SetEnrollmentRecord(Record(second, EnrollmentState.Unpaired, time.AddSeconds(1), "PLATFORM_ID", second, "TOPICS", "App3:Status;"));
            var resolver = new EnrollmentResolver(_storage);

            // Entries without a port or with a non-numeric one are skipped; the others keep their order.
            Assert.Equal(new[] { "10.1.2.3:5000", "10.1.2.5:5001" },
                resolver.ResolvePlatformIp(first).Select(e => e.Address + ":" + e.Port));
            Assert.Empty(resolver.ResolvePlatformIp(NewId()));

            // Tags match exactly, and the newest record comes first.
            Assert.Equal(new[] { second + "/App3", first + "/App1" },
                resolver.GetEndPoints(new Topic<string>("Status")).Where(e => e.Platform.Id == first || e.Platform.Id == second)
                    .Select(e => e.Platform.Id + "/" + e.Application.Id));
            Assert.Empty(resolver.GetApplications(new PlatformId(first), new Topic<string>("status")));
            Assert.Equal(new[] { "Status", "Alarm" }, resolver.GetTopics(new PlatformId(first)).Select(t => t.Topic.Tag));

            // Only enrolled platforms count, and they must offer every application asked for, by its whole id.
            var enrolled = resolver.GetEnrolledPlatforms(new[] { new ApplicationId("App1"), new ApplicationId("App2") }).Select(p => p.Id).ToList();
            Assert.Contains(first, enrolled);
            Assert.DoesNotContain(second, enrolled);
            Assert.DoesNotContain(first, resolver.GetEnrolledPlatforms(new[] { new ApplicationId("App3") }).Select(p => p.Id));
            Assert.DoesNotContain(first, resolver.GetEnrolledPlatforms(new[] { new ApplicationId("App") }).Select(p => p.Id));
            Assert.Equal(new[] { first }, resolver.ResolveDataBySubstring("IP_ADDRESSES", "10.1.2.4", "PLATFORM_ID"));

            // A platform stored twice under one PLATFORM_ID cannot be resolved.
            var twin = NewId();
            _storage.SetEnrollmentRecord(Record(twin, EnrollmentState.Enrolled, time, "PLATFORM_ID", first, "IP_ADDRESSES", "10.9.9.9:1;"));
            Assert.Throws<InvalidDataException>(() => resolver.ResolvePlatformIp(first));
        }

        private static string NewId()
        {
            return "P" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private EnrollmentRecord Single(string id)
        {
            return Assert.Single(_storage.GetEnrollmentRecords("PLATFORM_ID", id));
        }

        private static string[] Pairs(EnrollmentRecord record)
        {
            return record.Data.Values.Select(kvp => kvp.Key + "=" + kvp.Value).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        private static EnrollmentRecord Record(string id, EnrollmentState state, DateTime time, params string[] data)
        {
            var record = new EnrollmentRecord { PlatformId = new PlatformId(id), State = state, TimeStamp = time, Data = new EnrollmentData() };
            for (var i = 0; i < data.Length; i += 2)
            {
                record.Data.Values.Add(data[i], data[i + 1]);
            }
            return record;
        }
    }
}
