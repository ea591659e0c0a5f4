/*
 * Serves read-only browse requests by passing each one to the injected IRegistryService: all
 * contents filtered by a caller-supplied predicate, the device metadata list, and one content's
 * info by ID. Each call writes trace log entries before and after the registry call. The registry
 * service is required at construction, and a filter criteria object is required for each
 * GetContents call.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	using System;
	using System.Linq;

	using Velledex.Dragon.Utility.Log;
	using Velledex.InPlant.Services.Platform.Upgrade.Common;
	using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

	public class BrowseService : IBrowseService
	{
		private readonly ILog _log;

		private readonly IRegistryService _registryService;

		public BrowseService(IRegistryService registryService)
		{
			_log = LogManager.Logger;

			// Checking here means the methods below never dereference a null registry; the error
			// is logged before the exception is thrown.
			if (registryService == null)
			{
				_log.Error("The registry service is null");
				throw new ArgumentNullException("registryService");
			}

			_registryService = registryService;
		}

		public Content[] GetContents(IBrowseServiceFilterCriteria filterCriteria)
		{
			_log.Trace("Retrieving contents. Filter: {0}", filterCriteria);

			if (filterCriteria == null)
			{
				_log.Error("The filter criteria is null");
				throw new ArgumentNullException("filterCriteria");
			}

			// SatisfiesCondition runs once per enumerated content, and ToArray materializes the
			// result so the logged count matches the returned array.
			Content[] contents = _registryService.Enumerate().Where(filterCriteria.SatisfiesCondition).ToArray();

			_log.Trace("The contents have been retrieved. Found: {0}", contents.Length);

			return contents;
		}

		public DeviceInfoMetaData[] GetDeviceInfos()
		{
			_log.Trace("Retrieving Dd contents.");

			DeviceInfoMetaData[] deviceInfos = _registryService.EnumerateDevices().ToArray();

			_log.Trace("Devices have been retrieved. Found: {0}", deviceInfos.Count());

			return deviceInfos;
		}

		public ContentInfo GetContentInfo(string contentId)
		{
			_log.Trace("Retrieving a content info. Content ID: {0}", contentId);

			ContentInfo info = _registryService.GetInfo(contentId);

			_log.Trace("The content info has been retrieved: {0}", info);

			return info;
		}
	}
}
