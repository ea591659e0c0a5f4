using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Represents the key-value storage. 
    /// </summary>
    /// <remarks>
    /// Registry functions as the storage. Each instance of the storage acts as a row in a 
    /// registry table, maintaining record ID (key) and record Value.
    /// </remarks>
    public class RegistryService:IRegistryService
    {
        /// <summary>
        /// Marks a temporary record that stands for content which had no durable copy; Enumerate
        /// removes such entries instead of showing them.
        /// </summary>
        private const string EmptyContentFlag = "{GUID}";

        private readonly Velledex.Dragon.Utility.Log.ILog _log;

        #region Private Fields

        private readonly IContentRegistry _contentRegistry;

        private readonly IContentRegistry _tempContentRegistry;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryService"/> class.
        /// </summary>
        /// <param name="contentRegistry">The content registry.</param>
        /// <param name="tempContentRegistry">The temporary content registry.</param>
        /// <exception cref="System.ArgumentNullException">Any of the parameters is null.</exception>
        public RegistryService(IContentRegistry contentRegistry, IContentRegistry tempContentRegistry)
        {
            _log = LogManager.Logger;
            
            if (contentRegistry == null)
            {
                _log.Error("The content registry is null");
                throw new ArgumentNullException("contentRegistry");
            }

            // The temporary registry is required only on Windows CE; on other platforms it may be
            // null, because it is only used inside WinCE branches.
            if (Environment.OSVersion.Platform == PlatformID.WinCE &&
                tempContentRegistry == null)
            {
                _log.Error("The temporary content registry is null");
                throw new ArgumentNullException("tempContentRegistry");
            }

            _contentRegistry = contentRegistry;
            _tempContentRegistry = tempContentRegistry;
        }

        #endregion

        #region IRegistryService Members

        /// <summary>
        /// Enumerates all the contents.
        /// </summary>
        /// <returns>
        /// The collection of contents.
        /// </returns>
        public IEnumerable<Content> Enumerate()
        {
            _log.Trace("Enumerating contents");

            IEnumerable<Content> persistedContents = _contentRegistry.GetContents();
            
            // Reuses the returned list when it already is one, so removals below may change the
            // registry's own list.
            List<Content> result = (persistedContents as List<Content> ?? 
                persistedContents.ToList());
            
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // updating persisted contents with those from temporary registry

                IEnumerable<Content> temporaryContents = _tempContentRegistry.GetContents();

                // A temporary record replaces the persisted one with its id, or stands in for a
                // content unregistered while the change is pending.
                foreach (Content temporaryContent in temporaryContents)
                {
                    Content sourceContent = result.FirstOrDefault(c => c.Id.Equals(temporaryContent.Id));

                    if (sourceContent != null)
                    {
                        // replace source item in the list

                        result.Remove(sourceContent);
                    }

                    // A placeholder record removes the persisted entry without putting
                    // anything in its place.
                    if (!temporaryContent.Manifest.Name.Equals(EmptyContentFlag))
                    {
                        result.Add(temporaryContent);
                    }
                }
            }
            
            _log.Trace("The contents have been enumerated. Found: {0}", result.Count);

            return result;
        }

        /// <summary>
        /// Enumerates the devices registered for this instance of the device.
        /// </summary>
        /// <returns>
        /// The collection of supported devices.
        /// </returns>
        public IEnumerable<DeviceInfoMetaData> EnumerateDevices()
        {
            // Off Windows CE, this always returns an empty list.
            IEnumerable<DeviceInfoMetaData> result = new List<DeviceInfoMetaData>();

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                _log.Trace("Retrieving Device information");

                result = _contentRegistry.GetDevices();

                _log.Trace("The content info has been retrieved: {0}", result);                
            }

            return result;
        }

        /// <summary>
        /// Gets a content metadata.
        /// </summary>
        /// <param name="contentId">The ID of the requested content.</param>
        /// <returns>
        /// The content metadata.
        /// </returns>
        public ContentInfo GetInfo(string contentId)
        {
            _log.Trace("Retrieving a content info. Content Name: {0}", contentId);

            ContentInfo result;

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // On Windows CE the temporary registry takes precedence over the durable one for
                // the same id.
                if (_tempContentRegistry.Exists(contentId))
                {
                    result = _tempContentRegistry.GetContentInfo(contentId);
                }
                else
                {
                    result = _contentRegistry.GetContentInfo(contentId);
                }
            }
            else
            {
                result = _contentRegistry.GetContentInfo(contentId);
            }

            _log.Trace("The content info has been retrieved: {0}", result);

            return result;
        }

        /// <summary>
        /// Registers a content.
        /// </summary>
        /// <param name="content">The content to register.</param>
        /// <exception cref="System.ArgumentNullException">The content is null.</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// The content already exists.
        /// </exception>
        public void Register(Content content)
        {
            _log.Trace("Registering a content: {0}", content);

            if (content == null)
            {
                _log.Error("The content is null");

                throw new ArgumentNullException("content");
            }

            // Only application, swappable firmware and OS contents get a temporary shadow record,
            // and only on Windows CE.
            if (Environment.OSVersion.Platform == PlatformID.WinCE &&
                (content is ApplicationContent || content is SwappableFirmwareContent ||
                    content is OsContent))
            {
                // create temporary registry record for mandatory content

                Content tempContent = _tempContentRegistry.GetContents().FirstOrDefault(c => c.Id.Equals(content.Id));

                // An existing temporary record is kept, so repeated registration adds no second
                // placeholder.
                if (tempContent == null)
                {
                    // durable contents will be registered later

                    _tempContentRegistry.AddContent(
                        new Content(
                            content.Id,
                            new ContentManifest()
                            {
                                Name = EmptyContentFlag
                            }));
                }
            }

            // The durable add runs after the temporary one; if it throws, the placeholder stays
            // behind.
            _contentRegistry.AddContent(content);

            _log.Trace("The content has been registered");
        }

        /// <summary>
        /// Unregisters a content.
        /// </summary>
        /// <param name="content">The content to unregister.</param>
        public void Unregister(Content content)
        {
            // A null content throws NullReferenceException here, since there is no null check.
            _log.Trace("Unregistering a content: {0}", content.Id);

            if (Environment.OSVersion.Platform == PlatformID.WinCE &&
                (content is ApplicationContent || content is SwappableFirmwareContent ||
                    content is OsContent))
            {
                // save mandatory content before removing it from durable registry as you will not be
                // able to access this information, once reprovisioning is complete

                Content persistedContent =
                    _contentRegistry.GetContents().FirstOrDefault(c => c.Id.Equals(content.Id));

                // The durable copy must be saved to the temporary registry before RemoveContent,
                // because it cannot be read back afterwards.
                if (persistedContent != null)
                {
                    _tempContentRegistry.AddContent(persistedContent);
                }
            }

            _contentRegistry.RemoveContent(content);

            _log.Trace("The content has been unregistered");
        }
        
        #endregion
    }
}
