/*
 * Holds the pieces a transfer plugin builds on: the profile file extension, the per-run context
 * given to operations, and providers that assemble a workflow. GetWorkflow builds a pre-operation,
 * a main operation and a post-operation and passes them, in that order, to CommonWorkflow. The
 * transfer provider builds its main operation from the data transfer and file system services it
 * resolves through the platform service manager.
 */
using System;
using System.Threading;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Platforms;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService;
using Velledex.InPlant.Services.Platform.PlatformServiceManager;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
	public static class Constants
	{
		/// <summary>
		/// The extension is stored without a leading dot.
		/// </summary>
		public static string FtuProfileFileExtenstion = "ftuprofile";
	}
}

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations
{
	/// <summary>
	/// Only State can be written after construction, so it is where operations given the same
	/// context can leave data for each other.
	/// </summary>
	public class OperationContext
	{
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public Profile Profile { get; private set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public IPlatform Platform { get; private set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public ILog Log { get; private set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public CancellationToken Token { get; private set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public object State { get; set; }

		/// <summary>
		/// Profile, platform and log must be non-null; the token is a value type and is not
		/// checked, and a default token never cancels.
		/// </summary>
		public OperationContext(Profile profile, IPlatform platform, ILog log, CancellationToken token)
		{
			if (profile == null) {
				throw new ArgumentNullException("profile");
			}

			if (platform == null) {
				throw new ArgumentNullException("platform");
			}

			if (log == null) {
				throw new ArgumentNullException("log");
			}

			Profile = profile;
			Platform = platform;
			Log = log;
			Token = token;
		}
	}
}

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows
{
	public abstract class CommonWorkflowProvider : IWorkflowProvider
	{
		protected CommonWorkflowProvider()
		{
		}

		public WorkflowBase GetWorkflow(Profile profile, IPlatformServiceManager psm)
		{
			return new CommonWorkflow(GetPreOperation(psm), GetMainOperation(psm), GetPostOperation(psm));
		}

		/// <summary>
		/// Each subclass must supply the main step; the pre and post steps default to operations
		/// that only report completion.
		/// </summary>
		protected abstract IOperation GetMainOperation(IPlatformServiceManager psm);

		protected virtual PreOperation GetPreOperation(IPlatformServiceManager psm)
		{
			return new PreOperation();
		}

		protected virtual PostOperation GetPostOperation(IPlatformServiceManager psm)
		{
			return new PostOperation();
		}
	}

	public class TransferWorkflowProvider : CommonWorkflowProvider
	{
		public TransferWorkflowProvider()
		{
		}

		protected override IOperation GetMainOperation(IPlatformServiceManager psm)
		{
			return new TransferOperation(psm.ResolveDataTransferService(), psm.ResolveFileSystemService());
		}
	}
}
