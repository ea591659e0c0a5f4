using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using PlatformServiceManager.Dragon;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.PlatformComm.Enrollment.Local.Management;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Host;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.LargeDataTransfer;
using Velledex.PlatformComm.Requests;
using Xunit;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.Tests.PlatformCommRequests
{
    /// <summary>
    /// Requests sent by the request sender base through the host's broker to the receiver base,
    /// which hands them to the receiver's handler and sends its answer back.
    /// </summary>
    [Collection("PlatformComm host")]
    public class RequestTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fs-receiver-" + Guid.NewGuid().ToString("N"));
        private readonly FileSystemRequestReceiver _receiver;
        private readonly DragonPlatformServiceManager _manager = new DragonPlatformServiceManager("RequestTests");

        public RequestTests()
        {
            Directory.CreateDirectory(_folder);
            _receiver = new FileSystemRequestReceiver(_folder);
        }

        public void Dispose()
        {
            _receiver.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheFileSystemServiceCreatesBrowsesAndDeletesOnThePlatformsFolder()
        {
            var fileSystem = _manager.ResolveFileSystemService();
            var platform = _manager.GetLocalPlatformId();
            var sub = Path.Combine(_folder, "Sub");

            fileSystem.CreateDirectoryAsync(new FileSystemSpecifier { PlatformId = platform, Path = sub }).Wait();
            Assert.True(Directory.Exists(sub));
            File.WriteAllText(Path.Combine(sub, "a.txt"), "a");
            File.WriteAllText(Path.Combine(sub, "b.log"), "b");

            Assert.Equal(new[] { sub }, fileSystem.BrowseDirectoryAsync(new FileSystemSpecifier { PlatformId = platform, Path = _folder }).Result);
            Assert.Empty(fileSystem.BrowseFilesAsync(new FileSystemSpecifier { PlatformId = platform, Path = _folder }).Result);
            // The additional parameter is the browse pattern.
            Assert.Equal(new[] { Path.Combine(sub, "a.txt") },
                fileSystem.BrowseFilesAsync(new FileSystemSpecifier { PlatformId = platform, Path = sub, AdditionalParameter = "*.txt" }).Result);

            fileSystem.DeleteAsync(new FileSystemSpecifier { PlatformId = platform, Path = Path.Combine(sub, "a.txt") }).Wait();
            Assert.Equal(new[] { Path.Combine(sub, "b.log") },
                fileSystem.BrowseFilesAsync(new FileSystemSpecifier { PlatformId = platform, Path = sub }).Result);
        }

        [Fact]
        public void AFailingHandlerAndAnUnsupportedTopicReachTheSender()
        {
            using (var sender = new FileSystemRequestSender("RequestTestsSender"))
            {
                var full = Path.Combine(_folder, "Full");
                Directory.CreateDirectory(full);
                File.WriteAllText(Path.Combine(full, "x"), "x");

                // Removing a folder that is not empty fails in the receiver's handler.
                var delete = FileSystemRequestSender.BuildDeleteItemSpecifier(PlatformManager.LocalPlatformName, new LdtItem(LdtItemType.Folder, full));
                var operation = sender.BeginGetLdtItems(delete, null);
                Assert.ThrowsAny<Exception>(() => sender.EndGetLdtItems(operation));
                Assert.True(Directory.Exists(full));

                // Browsing a folder that is gone answers with a failed status and no items.
                var browse = sender.EndRequest(sender.BeginGetLdtItems(
                    FileSystemRequestSender.BuildBrowseSpecifier(PlatformManager.LocalPlatformName, Path.Combine(_folder, "Gone")), null));
                Assert.False(browse.Status.IsSuccessful);
                Assert.Empty(browse.TopicResultData.Data.Items);

                // A request whose receiving application cannot be resolved fails at once.
                var unresolved = FileSystemRequestSender.BuildBrowseSpecifier("NoSuchPlatform", _folder);
                unresolved.RequestEndPoint.Application = EndPoint.Any.Application;
                var ending = System.Threading.Tasks.Task.Run(() => sender.EndRequest(sender.BeginRequest(unresolved)));
                var failure = Assert.Throws<AggregateException>(() => ending.Wait(TimeSpan.FromSeconds(20)));
                Assert.IsType<TopicNotResolvedException>(failure.InnerException);

                // A topic the sender does not handle is refused before anything is sent.
                var other = new RequestSpecifier<LdtItem>(new Topic<string>("STATUS"), new TopicData<LdtItem>(new LdtItem()),
                    delete.RequestEndPoint, new Velledex.PlatformComm.Interfaces.UserContext());
                Assert.Throws<InvalidOperationException>(() => sender.BeginRequest(other));
            }
        }

        [Fact]
        public void APathOutsideTheReceiversFolderIsRefused()
        {
            var outside = Path.Combine(Path.GetTempPath(), "fs-outside-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(outside, "kept");
            try
            {
                using (var sender = new FileSystemRequestSender("RequestTestsOutsideSender"))
                {
                    var delete = FileSystemRequestSender.BuildDeleteItemSpecifier(PlatformManager.LocalPlatformName, new LdtItem(LdtItemType.File, outside));
                    Assert.ThrowsAny<Exception>(() => sender.EndGetLdtItems(sender.BeginGetLdtItems(delete, null)));
                }

                Assert.True(File.Exists(outside));
            }
            finally
            {
                File.Delete(outside);
            }
        }

        [Fact]
        public void ALargeRequestGoesByFileAndLeavesTheCallersTopicAndData()
        {
            var key = HostFixture.Root + Velledex.PlatformComm.Interfaces.LargeMessage.Constants.ServiceId;
            var location = Registry.GetValue(key, "PcLargeMessageTransfersLocation", null);
            Registry.SetValue(key, "PcLargeMessageTransfersLocation", _folder);
            var broker = MessageBrokerBootstrapper.Resolve("SILENT_RECEIVER");
            var marker = new BlockingCollection<string>();
            broker.RegisterForMessageReceiving("SILENT_RECEIVER", message => marker.Add(message.Header.Task));
            try
            {
                var topic = new Topic<string>("LARGE_REQUEST");
                var local = new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId("RequestTestsLargeSender"));
                using (var sender = new LargeMessageRequestSenderMessageBasedEx<LdtItem, LdtItemsData>(null, local,
                    new[] { topic, new Topic<string>("FILEBASED_MESSAGE") }, false))
                {
                    var item = new LdtItem(LdtItemType.File, new string('x', 600000));
                    var specifier = new RequestSpecifier<LdtItem>(topic, new TopicData<LdtItem>(item),
                        new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId("SILENT_RECEIVER")), new Velledex.PlatformComm.Interfaces.UserContext());

                    sender.BeginLargeMessageRequest(specifier, null, null);

                    Assert.True(File.Exists(Path.Combine(_folder, specifier.Id + "_Request.plcmlmf")));
                    Assert.Equal("LARGE_REQUEST", topic.Tag);
                    Assert.Same(item, specifier.TopicRequestData.Data);
                    Assert.True(marker.TryTake(out var task, TimeSpan.FromSeconds(10)));
                    Assert.Equal("FILEBASED_MESSAGE_REQUEST_BEGIN", task);
                }
            }
            finally
            {
                broker.UnregisterForMessageReceiving("SILENT_RECEIVER");
                HostFixture.Restore(key, "PcLargeMessageTransfersLocation", location);
            }
        }

        [Fact]
        public void AZeroDeliveryTimeoutEndsANotGuaranteedRequestAfterTheFallbackButLeavesAGuaranteedOneWaiting()
        {
            // An application that takes the requests and never answers them.
            var broker = MessageBrokerBootstrapper.Resolve("SILENT_RECEIVER");
            broker.RegisterForMessageReceiving("SILENT_RECEIVER", message => { });
            try
            {
                using (var sender = new FileSystemRequestSender("RequestTestsSilentSender"))
                {
                    var notGuaranteed = FileSystemRequestSender.BuildBrowseSpecifier(PlatformManager.LocalPlatformName, _folder);
                    var guaranteed = FileSystemRequestSender.BuildBrowseSpecifier(PlatformManager.LocalPlatformName, _folder);
                    notGuaranteed.RequestEndPoint.Application = new ApplicationId("SILENT_RECEIVER");
                    guaranteed.RequestEndPoint.Application = new ApplicationId("SILENT_RECEIVER");
                    guaranteed.DeliveryType = RequestDeliveryType.Guaranteed;
                    var limited = sender.BeginRequest(notGuaranteed);
                    var unlimited = sender.BeginRequest(guaranteed);

                    // The not-guaranteed fallback is 8000 ms, checked once a second.
                    Thread.Sleep(10000);
                    Assert.True(limited.IsCompleted);
                    Assert.Throws<TimeoutException>(() => sender.EndRequest(limited));
                    Assert.False(unlimited.IsCompleted);
                }
            }
            finally
            {
                broker.UnregisterForMessageReceiving("SILENT_RECEIVER");
            }
        }

        [Fact]
        public void TheEnrollmentSenderStoresAndReadsRecordsThroughTheHostsLocalReceiver()
        {
            EnrollmentBootstrapper.BuildLocalEnrollmentRequestReceiver();
            var id = "P" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var sender = new EnrollmentRequestSender(false, "ENROLLMENT_REQUEST_SENDER_TESTS"))
            {
                var record = new EnrollmentRecord
                {
                    PlatformId = new PlatformId(id),
                    State = EnrollmentState.Enrolled,
                    TimeStamp = new DateTime(2021, 5, 6, 7, 8, 9),
                    Data = new EnrollmentData()
                };
                record.Data.Values.Add("PLATFORM_ID", id);
                record.Data.Values.Add("TOPICS", "App:Status;");
                sender.SetEnrollmentRecord(record);

                var stored = Assert.Single(sender.GetEnrollmentRecords("PLATFORM_ID", id));
                Assert.Equal(EnrollmentState.Enrolled, stored.State);
                Assert.Equal("App:Status;", stored.Data.Values["TOPICS"]);
                Assert.Equal(id, Assert.Single(EnrollmentBootstrapper.BuildEnrollmentStorage().GetEnrollmentRecords("PLATFORM_ID", id)).PlatformId.Id);
                // The sender filters by platform id alone.
                Assert.Throws<NotSupportedException>(() => sender.GetEnrollmentRecords("TOPICS", "App:Status;"));
            }
        }
    }
}
