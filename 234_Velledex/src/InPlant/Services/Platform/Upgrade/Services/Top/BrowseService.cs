/*
 * Answers read-only queries about installed contents and devices by delegating to the registry
 * service and logging each call. GetContents runs every enumerated content through the caller's
 * filter predicate and returns the matches as an array. GetDeviceInfos materializes the registry's
 * device list, and GetContentInfo passes the ID straight through.
 */
using System;
using System.Linq;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	public class BrowseService : IBrowseService
	{
		#region Fields

		private readonly ILog _log;
		private readonly IRegistryService _registryService;

		#endregion

		#region Construction

		public BrowseService(IRegistryService registryService)
		{
			_log = LogManager.Logger;

			if (registryService == null)
			{
				_log.Error("The registry service is null");
				throw new ArgumentNullException("registryService");
			}

			_registryService = registryService;
		}

		#endregion

		#region IBrowseService implementation

		public Content[] GetContents(IBrowseServiceFilterCriteria filterCriteria)
		{
			_log.Trace("Retrieving contents. Filter: {0}", filterCriteria);

			if (filterCriteria == null)
			{
				_log.Error("The filter criteria is null");
				throw new ArgumentNullException("filterCriteria");
			}

			// SatisfiesCondition is applied to each content as a predicate. An empty registry or
			// no matches gives an empty array, not null.
			Content[] contents = _registryService.Enumerate().Where(filterCriteria.SatisfiesCondition).ToArray();

			_log.Trace("The contents have been retrieved. Found: {0}", contents.Length);
			return contents;
		}

		public DeviceInfoMetaData[] GetDeviceInfos()
		{
			_log.Trace("Retrieving Dd contents.");			
			
			// ToArray forces the registry enumeration once, so the logged count and the returned
			// array come from the same pass.
			var deviceinfoes = _registryService.EnumerateDevices().ToArray();
			
			_log.Trace("Devices have been retrieved. Found: {0}", deviceinfoes.Count());
			return deviceinfoes;
		}


		public ContentInfo GetContentInfo(string contentId)
		{
			_log.Trace("Retrieving a content info. Content ID: {0}", contentId);
			ContentInfo contentInfo = _registryService.GetInfo(contentId);

			_log.Trace("The content info has been retrieved: {0}", contentInfo);
			return contentInfo;
		}

		#endregion
	}
}
