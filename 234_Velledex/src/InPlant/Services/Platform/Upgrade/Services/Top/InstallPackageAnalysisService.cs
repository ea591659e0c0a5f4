/*
 * Reads what an install package contains without installing it. It derives the package ID from the
 * URI and has the unpacking service unpack only the manifest for that ID. It then asks the ORM
 * service to build an InstallPackage from it.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	public class InstallPackageAnalysisService : IInstallPackageAnalysisService
	{
		#region Fields

		private readonly ILog _log;
		private readonly IUnpackingService _unpackingService;
		private readonly IOrmService _ormService;

		#endregion

		#region Construction

		public InstallPackageAnalysisService(IUnpackingService unpackingService, IOrmService ormService)
		{
			_log = LogManager.Logger;

			if (unpackingService == null)
			{
				_log.Error("The unpacking service is null");
				throw new ArgumentNullException("unpackingService");
			}

			if (ormService == null)
			{
				_log.Error("The ORM service is null");
				throw new ArgumentNullException("ormService");
			}

			_unpackingService = unpackingService;
			_ormService = ormService;
		}

		#endregion

		#region IInstallPackageAnalysisService implementation

		public InstallPackage GetContents(string uri)
		{
			_log.Trace("Retrieving the contents from an URI: {0}", uri);

			if (string.IsNullOrEmpty(uri))
			{
				throw new ArgumentException("The URI is empty", "uri");
			}

			// The string must be an absolute URI, since new Uri throws UriFormatException for a
			// relative path.
			var actual = new Uri(uri);

			string installPackageId = Path.GetFileNameWithoutExtension(actual.LocalPath);
			_unpackingService.UnpackManifest(installPackageId);
            
			InstallPackage installPackage = _ormService.Instantiate(installPackageId);

			_log.Trace("The contents has been retrieved");
			return installPackage;
		}

		#endregion
	}
}
