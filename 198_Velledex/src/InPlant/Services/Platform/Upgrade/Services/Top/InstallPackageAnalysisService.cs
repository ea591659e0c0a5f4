using System;
using System.IO;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// This class implements the install package analysis service.
    /// </summary>
    public class InstallPackageAnalysisService : IInstallPackageAnalysisService
    {
        /// <summary>
        /// This member holds a log entry object that is used to write a log entry.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// This member holds an unpacking service that is used to unpack content.
        /// The content is stored in the temporary install directory.
        /// </summary>
        private readonly IUnpackingService _unpackingService;

        /// <summary>
        /// This member holds an ORM service that is used to instantiate the object model of an install package.
        /// </summary>
        private readonly IOrmService _ormService;

        /// <summary>
        /// This constructor initializes a new instance of the InstallPackageAnalysisService class by accepting
        ///  an unpacking service that unpacks content into the temporary install directory
        ///  and an ORM service that instantiates the object model of an install package.
        /// </summary>
        public InstallPackageAnalysisService(IUnpackingService unpackingService, IOrmService ormService)
        {
            // Get the log entry object to write a log entry.
            _log = LogManager.Logger;

            // Both dependencies are checked here so that GetContents can call them without null
            // checks. Each failure is logged before the exception is thrown.
            if (unpackingService == null)
            {
                _log.Error("The unpacking service is null");
                throw new ArgumentNullException("unpackingService");
            }

            // The unpacking service is checked first, so when both are null only that error is
            // logged and thrown.
            if (ormService == null)
            {
                _log.Error("The ORM service is null");
                throw new ArgumentNullException("ormService");
            }

            // Set the unpacking service and the ORM service.
            _unpackingService = unpackingService;
            // The fields are assigned only after both checks pass, so a constructed instance never
            // holds a null service.
            _ormService = ormService;
        }

        /// <summary>
        /// This method tries to get contents by unpacking an install package and instantiating its manifest.
        /// It picks up install package's file name from an URI and uses it to find out a path where the contents are extracted to.
        /// When the method completes unpacking and instantiating, it returns the result as an object.
        /// </summary>
        public InstallPackage GetContents(string uri)
        {
            // Write a log entry.
            _log.Trace("Retrieving the contents from an URI: {0}", uri);

            // The URI is checked before parsing because new Uri throws a less descriptive
            // exception on empty input. A non-empty but malformed or relative URI still throws
            // UriFormatException from the constructor below.
            if (String.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("The URI is empty", "uri");
            }

            // Parse the URI to get the file name.
            var parsedUri = new Uri(uri);
            // Only the last path segment without its extension is used, so a URI ending in
            // pkg/Update.cab yields "Update". The same name is passed to both unpacking and
            // instantiation, so they must agree on it.
            var fileName = Path.GetFileNameWithoutExtension(parsedUri.LocalPath);

            // Unpack the manifest of the install package into the temporary install directory.
            _unpackingService.UnpackManifest(fileName);

            // Instantiate the object model of the manifest.
            var installPackage = _ormService.Instantiate(fileName);

            // Write a log entry.
            _log.Trace("The contents has been retrieved");

            // Whatever the ORM service returns is passed through unchecked. The manifest must
            // already be unpacked when Instantiate runs, which is why the two calls keep this
            // order.
            return installPackage;
        }
    }
}
