/*
 * Input for an update request: the target platform identifier and the content items to apply.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService
{
	public class UpdateServiceSpecifier
	{
		public string PlatformId { get; set; }
		public IEnumerable<Content> Contents { get; set; }
	}
}
