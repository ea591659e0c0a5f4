/*
 * Byte-sized enums supply values for BlendFunction's four byte fields, whose declaration order
 * fixes the struct's layout; an enum value needs a byte cast to be assigned.
 */
using System.Windows.Forms;
using EvreRex.Common.Drawing;
using EvreRex.Common.Drawing.Native;
using EvreRex.Common.AlphaImage;

namespace EvreRex.TransparentControls
{
	enum SourceConstantAlpha : byte 
	{
		Transparent		= 0,
		Opaque			= 255
	}

	enum BlendOperation : byte
	{
		AC_SRC_OVER		= 0X00
	}

	enum BlendFlags : byte
	{
		Zero			= 0
	}

	enum AlphaFormat : byte
	{
		AC_SRC_ALPHA	= 0X01
	}

	struct BlendFunction 
	{
		public byte BlendOp;
		public byte BlendFlags;
		public byte SourceConstantAlpha;
		public byte AlphaFormat;
	}
}
