namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
	using System;
	using System.IO;
	using System.Threading;
	using Velledex.Dragon.Utility;
  using Velledex.Dragon.Utility.Log;
  using Velledex.Dragon.Utility.Settings;
  using Velledex.InPlant.Services.Platform.Upgrade.Common;

	/// <summary>
	/// The application transfer service that allows the application to be downloaded from a specified URI.
	/// </summary>
	public class UriTransferService : ITransferService
	{
		#region Constants and Fields

		private EventHandler StateChangedEvent;

		private EventHandler ProgressChangedEvent;

		private readonly ILog _log;

		/// <summary>The local path.</summary>
		private readonly string _packedRepositoryPath;
		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="UriTransferService"/> class.
		/// </summary>
		/// <param name="settings">The Settings.</param>
		public UriTransferService(ISettings settings)
		{
			_log = LogManager.Logger;
			if (null == settings)
			{
				_log.Error("The settings is null");
				throw new ArgumentNullException("settings");
			}

			// Environment variables in the configured folder are expanded before the existence
			// check, so the check sees the real path.
			_packedRepositoryPath = EnvironmentExtensions.ExpandEnvironmentVariables(settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", "IncomingFolder"));
			// Fails at construction rather than at the first transfer when the incoming folder is
			// missing.
			if (false == Directory.Exists(_packedRepositoryPath))
			{
				_log.Error("The packed directory path does not exist: {0}", _packedRepositoryPath);
				throw new ArgumentException("The packed directory path contained in the settings does not exist", "settings");
			}
		}

		#endregion

		#region Interface ITransferService

		/// <summary>
		/// Occurs when the state of the transfer service changes.
		/// </summary>
		public event EventHandler StateChanged
		{
			add
			{
				// Lock-free subscribe: retry until no other thread swapped the delegate between
				// the read and the exchange, so no concurrent add or remove is lost.
				EventHandler handler = StateChangedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
					handler = Interlocked.CompareExchange(ref StateChangedEvent, combined, assumed);
				}
				while (handler != assumed);
			}

			remove
			{
				// Same compare-and-swap loop as add; removing a handler that was never added
				// leaves the list unchanged.
				EventHandler handler = StateChangedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Remove(assumed, value);
					handler = Interlocked.CompareExchange(ref StateChangedEvent, combined, assumed);
				}
				while (handler != assumed);
			}
		}

		/// <summary>
		/// Occurs when the progress of the transfer service changes.
		/// </summary>
		public event EventHandler ProgressChanged
		{
			add
			{
				EventHandler handler = ProgressChangedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
					handler = Interlocked.CompareExchange(ref ProgressChangedEvent, combined, assumed);
				}
				while (handler != assumed);
			}

			remove
			{
				EventHandler handler = ProgressChangedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Remove(assumed, value);
					handler = Interlocked.CompareExchange(ref ProgressChangedEvent, combined, assumed);
				}
				while (handler != assumed);
			}
		}

		#endregion

		#region Interface IStateSupport

		/// <summary>
		/// Gets the current state.
		/// </summary>
		public State Current
		{
			get
			{
				_log.Warn("Returning an empty state...");
					// No state is tracked; every call returns a new empty State.
					return new State();
				}
			}

		/// <summary>
		/// Loads a specific state.
		/// </summary>
		/// <param name="state">The state.</param>
		public void Load(State state)
		{
			_log.Warn("Nothing to load...");
		}

		/// <summary>
		/// Gets the progress percentage.
		/// </summary>
		/// <returns>Progress: 0...100</returns>
		public double GetPercentage()
		{
			_log.Warn("Returning a zero percentage...");
			// Progress is never tracked, so this stays 0 even after a completed transfer.
			return 0;
		}

		#endregion

		#region Interface ITransferService

		/// <summary>
		/// Transfers an application image.
		/// </summary>
		/// <param name="uri">The URI of the update image.</param>
		/// <param name="installPackageId">The install package ID.</param>
		public void Transfer(Uri uri, string installPackageId)
		{
			_log.Trace("Transferring an install package. ID: {0}", installPackageId);
			_log.Trace("URI: {0}", uri);

			// The folder path and ID are joined with no separator, so the IncomingFolder setting
			// must end with a path separator; for "\Incoming\" and ID "42" the file is
			// "\Incoming\42.tmp".
			string fileName = string.Format("{0}{1}.tmp", _packedRepositoryPath, installPackageId);
			_log.Trace("The destination file: {0}", fileName);
			bool success = FileDownloader.DownloadFile(uri, fileName);
			if (false == success)
			{
				_log.Error("Failed to transfer the install package");
				throw new InvalidOperationException(string.Format("Failed to transfer an install package from URI \"{0}\"", uri));
			}

			_log.Trace("The install package has been transferred");
			// Listeners are signalled only after a successful download; on failure the exception
			// is thrown first and no event fires.
			if (null != StateChangedEvent)
			{
				// The field is read again after the null check, so a concurrent remove of the last
				// handler between the check and the call can make this call on null.
				StateChangedEvent(this, EventArgs.Empty);
			}

			if (null != ProgressChangedEvent)
			{
				ProgressChangedEvent(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
