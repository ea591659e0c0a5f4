/*
 * Reads large-data-transfer settings from the registry and wires the transfer stack: a file-based
 * session factory, a SQLite session database, a thread-safe wrapper, a messaging-based protocol on
 * the "LDT" broker, a session dispatcher and the transfer service. It then adds request receivers
 * and a file server over the outgoing folder. Persisted sessions are resumed as soon as the
 * service exists, before the receivers that accept new requests are created. Bootstrap must run
 * before Dispose, which releases the objects it created. UserInteraction is a static no-shell
 * implementation shared by every instance.
 */
using System;
using System.IO;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDispatcher;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.PlatformComm.Host
{
	public class LdtBootstrapper : IDisposable
	{

		#region Properties

        /// <summary>
        /// Created on first read and reused afterward; Bootstrap passes it to the
        /// TransferRequestReceiver.
        /// </summary>
        internal static IUserInteraction UserInteraction
        {
            get 
            {
                if (_userInteraction == null)
                {
                    _userInteraction = new UserInteractionNoShell();
                }

                return _userInteraction;
            }
        }

		#endregion
		
		#region Methods

	    public void Bootstrap()
	    {
	        _settings = new RegistrySettings(RegistrySettings.RootPath);
	        Thread.Sleep(0);
	        // All values come from one registry section, and environment variables in the stored
	        // paths are expanded, so a value such as %ProgramData%\Transfer resolves to the
	        // machine's actual folder.
	        string dbFile = (_settings.ReadValue<string>("002C0022-2697-0777-8992-54600EED57BC", "SessionRepositoryDbFile")).ExpandEnvironmentVariables();
	        Thread.Sleep(0);
	        string incomingFolder =  (_settings.ReadValue<string>("002C0022-2697-0777-8992-54600EED57BC", "IncomingFolder")).ExpandEnvironmentVariables();
	        Thread.Sleep(0);
	        string outgoingFolder =  (_settings.ReadValue<string>("002C0022-2697-0777-8992-54600EED57BC", "OutgoingFolder")).ExpandEnvironmentVariables();
	        Thread.Sleep(0);
	        // This total goes to the file server below, while each session's buffer is fixed by
	        // MaxBufferSizeKB.
	        int maxTotalBufferSizeKB = _settings.ReadValue<int>("002C0022-2697-0777-8992-54600EED57BC", "MaxTotalBufferSize");
	        const int MaxBufferSizeKB = 100;

	        // CreateDirectory does nothing when the folder already exists, so a repeated bootstrap
	        // finds the folders in place.
	        Directory.CreateDirectory(incomingFolder);
	        Directory.CreateDirectory(outgoingFolder);

	        var sessionFactory = new FileDataTransferSessionFactory(MaxBufferSizeKB);
	        Thread.Sleep(0);
	        var sessionDatabase = new SqliteDataTransferSessionDatabase(dbFile, sessionFactory);
	        Thread.Sleep(0);
	        // The factory and the database refer to each other. The database needs the factory in
	        // its constructor, so the factory's back reference can only be set afterward.
	        sessionFactory.ParentDatabase = sessionDatabase;
	        Thread.Sleep(0);
	        var threadSafeSessionDatabase = new FineGrainedThreadSafeSessionDatabase(_settings, sessionDatabase, sessionFactory);
	        Thread.Sleep(0);
	        // The broker comes from MessageBrokerBootstrapper.Resolve, the registry that
	        // MessagingBootstrapper.BuildMessageBrokerService fills through Register.
	        var transferProtocolSubsystem = new MessagingBasedTransferProtocolSubsystem(MessageBrokerBootstrapper.Resolve("LDT"),
	                                                                                    PlatformManager.LocalPlatformName, "LDT");
	        Thread.Sleep(0);
	        // The dispatcher and its driver factory get the same settings, protocol subsystem and
	        // thread-safe database, so drivers work on the sessions the dispatcher holds.
	        var sessionDispatcher = new DataTransferSessionDispatcher(_settings, transferProtocolSubsystem, threadSafeSessionDatabase,
	                                                    new DataTransferSessionDriverFactory(_settings, transferProtocolSubsystem, threadSafeSessionDatabase));
	        Thread.Sleep(0);
	        _largeDataTransferService = new MessagingBasedLargeDataTransferService(sessionDispatcher);
	        // Sessions stored in the SQLite database are resumed here, before any receiver can
	        // submit new transfers.
	        _largeDataTransferService.ResumeAllTransferrings();
	        Thread.Sleep(0);

	        // Transfer and status requests arrive at separate endpoints on the local platform,
	        // named LDT_RECEIVER and LDT_STATUS_RECEIVER.
	        _transferRequestReceiver = new TransferRequestReceiver(_largeDataTransferService, 
	            new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId("LDT_RECEIVER")), UserInteraction);
	        Thread.Sleep(0);
            _statusRequestReceiver = new StatusRequestReceiver(_largeDataTransferService, 
	            new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId("LDT_STATUS_RECEIVER")));
	        Thread.Sleep(0);
	        _fileSystemRequestReceiver = new FileSystemRequestReceiver(outgoingFolder);
	        Thread.Sleep(0);

	        var serverFactory = new ServerFactory();
	        // Serves outgoingFolder as LDT_FILE_SERVER on the broker resolved with an empty name,
	        // capped by the registry's total buffer size. Serving begins only when Start is
	        // called.
	        _fileServer = serverFactory.BuidServer(outgoingFolder, "LDT_FILE_SERVER",
	                                               MessageBrokerBootstrapper.Resolve(String.Empty),
	                                               maxTotalBufferSizeKB);
			Thread.Sleep(0);
			_fileServer.Start();
	        Thread.Sleep(0);
	    }

		#region IDisposable Members

		/// <summary>
		/// Expects Bootstrap to have completed, since every field disposed here is assigned there.
		/// The receivers that use the transfer service are disposed before the service itself.
		/// </summary>
		public void Dispose()
		{
            _transferRequestReceiver.Dispose();
            _statusRequestReceiver.Dispose();
            _largeDataTransferService.Dispose();
            _fileServer.Dispose();
            _settings.Dispose();
            _fileSystemRequestReceiver.Dispose();
		}

		#endregion

		#endregion

        private static IUserInteraction _userInteraction;
        private TransferRequestReceiver _transferRequestReceiver;
        private StatusRequestReceiver _statusRequestReceiver;
        private FileSystemRequestReceiver _fileSystemRequestReceiver;
        private ILargeDataTransferServer _fileServer;

        private ILargeDataTransferService _largeDataTransferService;
        private RegistrySettings _settings;
	}
}
