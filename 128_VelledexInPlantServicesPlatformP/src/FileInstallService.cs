/*
 * Installs a list of package files as a test double for the install service. For each content item
 * it reads a package from the item's path, runs the injected install logic against a repository
 * path taken from user app settings, and registers the package's first content when that content
 * carries type detail. Registration metadata comes from that first content, with fallbacks drawn
 * from its file name. After all items are processed it reports ten synthetic progress steps and
 * returns the last registration result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using IsaCmsPackageReader.Pc;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Test.Mock
{
	/// <summary>
	/// The install and register steps go through IInstallLogic, so tests can pass their own logic
	/// to the first constructor.
	/// </summary>
	public class FileInstallService : IInstallService, IDisposable
	{
		#region Instance Data

		private IInstallLogic _installLogic;
		private InstallProgressResult _installProgressResult;

		#endregion

		#region Constructor

		public FileInstallService(IInstallLogic installLogic)
		{
			_installLogic = installLogic;
			_installProgressResult = new InstallProgressResult();
		}

		/// <summary>
		/// Falls back to FileInstallLogic when no logic is supplied.
		/// </summary>
		public FileInstallService()
			:this(new FileInstallLogic())
		{ }

		#endregion

		#region Methods
		public void Dispose()
		{
			throw new NotImplementedException();
		}

		public async Task<InstallServiceResult> InstallAsync(InstallServiceSpecifier installServiceSpecifier, CancellationToken cancellationToken, IProgress<InstallProgressResult> progress)
		{
			// The source is completed once, after the loop, with a result or with the caught
			// exception; the method then returns its Result.
			var taskSource = new TaskCompletionSource<InstallServiceResult>();
			// Each registration overwrites this value, so the last registered item wins; if no
			// item registers, the empty result is returned.
			var installServiceResult = new InstallServiceResult();

			try
			{
				foreach (var content in installServiceSpecifier.Contents)
				{
					try
					{
						// ReadPackage takes the directory and file name separately, so the item's
						// path is split here.
						var location = System.IO.Path.GetDirectoryName(content.Location);
						var fileName = System.IO.Path.GetFileName(content.Location);
						Console.WriteLine("EXTRACTING : " + fileName);
						var cmsPackageBase = CmsSupportInstall.ReadPackage(location, fileName);

						var settings = new AppConfigSettings(Configuration.User);
						var installedPath = settings.GetValue("IpsTranscribedPackagesRepository");
						Console.WriteLine("INSTALLING : " + installedPath);
						// The progress reporter passed here discards every update.
						await _installLogic.InstallAsync(installedPath, new Progress<InstallProgressResult>(InstallProgressReporter));

						var platformId = installServiceSpecifier.PlatformId;
						// Only the package's first content is used, and a null Description falls
						// back to its file name, so "C:\pkgs\Tool.cms" yields "Tool".
						var contentDescption = cmsPackageBase.Contents[0].Description ?? System.IO.Path.GetFileNameWithoutExtension(cmsPackageBase.Contents[0].Location);
						var contentContentId = cmsPackageBase.Contents[0].Id ?? System.IO.Path.GetFileNameWithoutExtension(cmsPackageBase.Contents[0].Location);
						// A version string that does not parse throws here; the inner catch then
						// skips registration for this item.
						var contentVersion = new System.Version(cmsPackageBase.Contents[0].Version);
						var contentPublisher = cmsPackageBase.Contents[0].Publisher ?? "Velledex";
						var installDate = DateTime.Now;
						// Packages without type detail are installed but never registered.
						if (cmsPackageBase.Contents[0].ContentTypeDetail != null)
						{
							var contentType = cmsPackageBase.Contents[0].ContentTypeDetail.ContentType;
							var contentTypeDetails = MapToContentDetailsDto(cmsPackageBase.Contents[0].ContentTypeDetail.Items);
							Console.WriteLine("REGISTERING : " + contentDescption);
							installServiceResult = await _installLogic.RegisterAsync(
								platformId,
								contentDescption,
								contentVersion,
								contentPublisher,
								installDate,
								contentType.ToString(),
								contentContentId,
								contentTypeDetails,
								new Progress<InstallProgressResult>(RegisterProgressReporter));
						}
					}
					catch (Exception)
					{
						// Logs the specifier item's Id and moves on to the next item, so one
						// failure does not stop the rest.
						Console.WriteLine("Install Error : " + content.Id);
					}
				}
				if (installServiceResult != null) { taskSource.SetResult(installServiceResult); }

				// Reports 10 through 100 in steps of 10: 10 is Started, 100 is Completed, and the
				// eight values in between are InProgress.
				for (int percentValue = 10; percentValue <= 100; percentValue = percentValue + 10)
				{
					var progressResult = new InstallProgressResult();
					progressResult.PercentCompletedValue = percentValue;
					if (percentValue == 10)
						progressResult.State = InstallProgressState.Started;
					else if (percentValue == 100)
						progressResult.State = InstallProgressState.Completed;
					else
						progressResult.State = InstallProgressState.InProgress;

					progress.Report(progressResult);
				}
			}
			catch (Exception ex)
			{
				taskSource.SetException(ex);
			}

			// The source is already set at this point, so Result does not wait; a stored exception
			// is rethrown wrapped in an AggregateException.
			return taskSource.Task.Result;
		}
		/// <summary>
		/// Copies each Key and Value pair into the transfer type; null input gives an empty array.
		/// </summary>
		private Velledex.InPlant.Common.DataTransferObjects.Data[] MapToContentDetailsDto(Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Data[] data)
		{
			var list = new List<Velledex.InPlant.Common.DataTransferObjects.Data>();
			if (data != null)
				list.AddRange(
					data.ToList()
						.Select(
							item =>
								new Velledex.InPlant.Common.DataTransferObjects.Data
								{
									Key = item.Key,
									Value = item.Value
								}));
			return list.ToArray();
		}
		public Task CancelInstallAsync(CancellationToken cancellationToken)
		{
			throw new NotImplementedException();
		}
		private void InstallProgressReporter(InstallProgressResult progress)
		{
		}
		private void RegisterProgressReporter(InstallProgressResult progress)
		{
		}


		#endregion
	}
}
