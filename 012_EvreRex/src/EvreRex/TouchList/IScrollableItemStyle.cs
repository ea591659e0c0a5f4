/*
 * Defines a single read/write flag saying whether scrolling is enabled.
 */
using EvreRex.Common.TextRenderer;

namespace EvreRex.TouchList
{
	public interface IScrollableItemStyle
	{
		bool ScrollingEnabled { get; set; }
	}
}
