/*
 * Scans every content item from the browse service and asks the update source for that item's
 * packages. It then picks the package holding the highest version of the item above the version in
 * its current manifest. One UpdateAvailable event is raised for each item that has such a package,
 * naming the package id, the content id and the new version; items with nothing newer, or scans
 * with no subscribers, raise nothing.
 */
using System;
using System.Linq;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	public class UpdateNotificationService : IUpdateNotificationService
	{
		private readonly IBrowseService _browseService;

		private readonly IUpdateSource _updateSource;

		public event EventHandler<UpdateAvailableEventArgs> UpdateAvailable;

		public UpdateNotificationService(IBrowseService browseService, IUpdateSource updateSource)
		{
			if(browseService == null)
			{
				throw new ArgumentNullException("browseService");
			}
			if(updateSource == null)
			{
				throw new ArgumentNullException("updateSource");
			}
			_browseService = browseService;
			_updateSource = updateSource;
		}

		public void CheckForUpdates()
		{
			Content[] contents = _browseService.GetContents(new BrowseServiceFilterCriteriaStub());
			foreach(Content content in contents)
			{
				InstallPackage[] updates = _updateSource.GetUpdates(content.Id);
				InstallPackage installPkg = null;
				ContentVersion newVersion = null;
				ContentVersion currentVersion = content.Manifest.Version;
				foreach(InstallPackage installPackage in updates)
				{
					Content[] updatedContents = installPackage.Contents;
					// First throws if a package does not contain this content id, which ends the
					// whole scan.
					Content updatedContent = updatedContents.First((Content c) => c.Id == content.Id);
					// Raising currentVersion makes each later package compete with the best found
					// so far. For example, installed 1.0 with packages at 1.2, 1.1 and 1.3 selects
					// 1.3.
					if(updatedContent.Manifest.Version.CompareTo(currentVersion) > 0)
					{
						currentVersion = updatedContent.Manifest.Version;
						installPkg = installPackage;
						newVersion = updatedContent.Manifest.Version;
					}
				}
				if(installPkg != null && this.UpdateAvailable != null)
				{
					this.UpdateAvailable(this, new UpdateAvailableEventArgs(new ContentUpdate(installPkg.Id, content.Id), newVersion));
				}
			}
		}
	}
}
