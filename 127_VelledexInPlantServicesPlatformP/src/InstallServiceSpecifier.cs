/*
 * Input for an install request: the target platform identifier and the content items to install.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService
{
	public class InstallServiceSpecifier
	{
		public string PlatformId { get; set; }
		public IEnumerable<Content> Contents { get; set; }
	}
}
