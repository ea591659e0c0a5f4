using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Content registry service.
    /// </summary>
    public class RegistryService : IRegistryService
    {
        /// <summary>
        /// Manifest name that marks an empty content.
        /// </summary>
        private const string EmptyContentFlag = "{GUID}";

        /// <summary>
        /// The log instance.
        /// </summary>
        private readonly Dragon.Utility.Log.ILog _log;
        /// <summary>
        /// The content registry instance.
        /// </summary>
        private readonly IContentRegistry _contentRegistry;
        /// <summary>
        /// The temporary content registry instance.
        /// </summary>
        private readonly IContentRegistry _tempContentRegistry;

        /// <summary>
        /// Creates a new content registry service.
        /// </summary>
        /// <param name="contentRegistry">
        /// The content registry to be consumed.
        /// </param>
        /// <param name="tempContentRegistry">
        /// The temporary content registry to be consumed. Required only on Windows CE.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="contentRegistry"/> is null
        /// The <paramref name="tempContentRegistry"/> is null, and the target platform is Windows CE.
        /// </exception>
        public RegistryService(IContentRegistry contentRegistry, IContentRegistry tempContentRegistry)
        {
            _log = Dragon.Utility.Log.LogManager.Logger;

            if (contentRegistry is null)
            {
                _log.Error("The content registry is null");
                throw new ArgumentNullException(nameof(contentRegistry));
            }

            // The temp registry is used only on WinCE, so elsewhere a null value is accepted and
            // never dereferenced.
            if (Environment.OSVersion.Platform == PlatformID.WinCE && tempContentRegistry is null)
            {
                _log.Error("The temporary content registry is null");
                throw new ArgumentNullException(nameof(tempContentRegistry));
            }

            _contentRegistry = contentRegistry;
            _tempContentRegistry = tempContentRegistry;
        }

        /// <summary>
        /// Enumerates the contents.
        /// </summary>
        /// <returns>
        /// The list of the contents.
        /// </returns>
        public IEnumerable<Content> Enumerate()
        {
            _log.Trace("Enumerating contents");

            var registeredContents = _contentRegistry.GetContents();
            // Copy into a list, unless it already is one, so Remove/Add below can edit it; when
            // the registry hands back its own List, those edits act on that same instance.
            var contents = registeredContents as List<Content> ?? registeredContents.ToList();

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                foreach (var content in _tempContentRegistry.GetContents())
                {
                    var registeredContent = contents.FirstOrDefault(c => c.Id.Equals(content.Id));
                    // A temp entry replaces the registered content with its id, or stands in for
                    // a content unregistered while the change is pending, so it is still reported.
                    if (registeredContent != null)
                    {
                        contents.Remove(registeredContent);
                    }
                    // A temp entry whose manifest name is the empty-content flag hides the content
                    // entirely; any other temp entry replaces the registered one, so on WinCE the
                    // temp registry overrides the main one per id.
                    if (!content.Manifest.Name.Equals(EmptyContentFlag))
                    {
                        contents.Add(content);
                    }
                }
            }

            _log.Trace("The contents have been enumerated. Found: {0}", contents.Count);
            return contents;
        }
        /// <summary>
        /// Enumerates the devices.
        /// </summary>
        /// <returns>
        /// The list of the supported devices.
        /// </returns>
        public IEnumerable<DeviceInfoMetaData> EnumerateDevices()
        {
            // Off WinCE the result is always an empty list, never null.
            IEnumerable<DeviceInfoMetaData> devices = new List<DeviceInfoMetaData>();

            if (Environment.OSVersion.Platform is PlatformID.WinCE)
            {
                _log.Trace("Retrieving Device information");
                devices = _contentRegistry.GetDevices();
                _log.Trace("The content info has been retrieved: {0}", devices);
            }
            return devices;
        }

        /// <summary>
        /// gets some information about a content.
        /// </summary>
        /// <param name="contentId">
        /// The content identifier.
        /// </param>
        /// <returns>
        /// The  information about the content.
        /// </returns>
        public ContentInfo GetInfo(string contentId)
        {
            _log.Trace("Retrieving a content info. Content Name: {0}", contentId);

            ContentInfo info;
            if (Environment.OSVersion.Platform is PlatformID.WinCE)
                if (_tempContentRegistry.Exists(contentId))
                    info = _tempContentRegistry.GetContentInfo(contentId);
                else
                    info = _contentRegistry.GetContentInfo(contentId);
            else
                info = _contentRegistry.GetContentInfo(contentId);

            _log.Trace("The content info has been retrieved: {0}", info);
            return info;
        }

        /// <summary>
        /// Registers a content.
        /// </summary>
        /// <param name="content">
        /// The content to be registered.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="content"/> is null.
        /// </exception>
        public void Register(Content content)
        {
            _log.Trace("Registering a content: {0}", content);

            if (content is null)
            {
                _log.Error("The content is null");
                throw new ArgumentNullException(nameof(content));
            }

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Only these three content kinds get temp-registry tracking; other contents go
                // straight to the main registry.
                if (content is ApplicationContent or SwappableFirmwareContent or OsContent)
                {
                    var temp = _tempContentRegistry.GetContents()
                        .FirstOrDefault(c => c.Id.Equals(content.Id));
                    // Only the first change to an id leaves a marker; if a temp entry already
                    // exists it is kept, so the state from before the pending change survives
                    // further registrations.
                    if (temp is null)
                    {
                        // add an empty temp content.
                        _tempContentRegistry.AddContent(new Content(content.Id,
                            new ContentManifest { Name = EmptyContentFlag }));
                    }
                }
            }

            _contentRegistry.AddContent(content);
            _log.Trace("The content has been registered");
        }

        /// <summary>
        /// Unregisters a content.
        /// </summary>
        /// <param name="content">
        /// The content to be unregistered.
        /// </param>
        public void Unregister(Content content)
        {
            // A null content fails here with a NullReferenceException, since there is no argument
            // check as in Register.
            _log.Trace("Unregistering a content: {0}", content.Id);

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                if (content is ApplicationContent or SwappableFirmwareContent or OsContent)
                {
                    // The registered entry is read before RemoveContent below; reordering these
                    // steps would leave nothing to copy into the temp registry.
                    var registeredContent = _contentRegistry.GetContents()
                        .FirstOrDefault(c => c.Id.Equals(content.Id));
                    if (registeredContent != null)
                    {
                        // Keeping the removed entry in the temp registry lets Enumerate and
                        // GetInfo still report it on WinCE while the removal is pending.
                        _tempContentRegistry.AddContent(registeredContent);
                    }
                }
            }

            _contentRegistry.RemoveContent(content);
            _log.Trace("The content has been unregistered");
        }
    }
}
