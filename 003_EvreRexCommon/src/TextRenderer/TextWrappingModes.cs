/*
 * Three text wrapping choices; Auto is 0, the default value.
 */
using System.Windows.Forms;
using EvreRex.Common.Drawing;
using EvreRex.Common.Drawing.Native;
using EvreRex.Common.AlphaImage;

namespace EvreRex.Common.TextRenderer
{
		public enum TextWrappingModes
		{
			Auto = 0,
			NoWrap = 1,
			Shorten = 2
		}
}
