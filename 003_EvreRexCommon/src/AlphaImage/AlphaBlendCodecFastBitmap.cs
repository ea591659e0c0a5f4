/*
 * Holds image metadata and palette data in forms that can move between managed code and unmanaged
 * memory. BitmapDataInternal copies a BitmapData's fields into a sequentially laid out struct.
 * ColorPalette reads or writes a block holding flags, a count and that many 32-bit ARGB colours.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvreRex.Common.AlphaImage
{
  #region Internal structures

  /// <summary>
  /// Sequential layout keeps the fields in declaration order, so the order of the private fields
  /// below is what unmanaged code sees.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct BitmapDataInternal 
  {
    private int width;
    public int Width
    {
      get
      {
        return width;
      }
      set
      {
        width = value;
      }
    }

    private int height;
    public int Height
    {
      get
      {
        return height;
      }
      set
      {
        height = value;
      }
    }

    private int stride;
    public int Stride
    {
      get
      {
        return stride;
      }
      set
      {
        stride = value;
      }
    }

    private int pixelFormat;
    public PixelFormat PixelFormat
    {
      get
      {
        return (PixelFormat) pixelFormat;
      }
      set
      {
        pixelFormat = (int) value;
      }
    }

    private IntPtr scan0;
    public IntPtr Scan0
    {
      get
      {
        return scan0;
      }
      set
      {
        scan0 = value;
      }
    }

    private int reserved;
    public int Reserved
    {
      get
      {
        return reserved;
      }
      set
      {
        reserved = value;
      }
    }

    public BitmapDataInternal(BitmapData bd)
    {
      width = bd.Width;
      height = bd.Height;
      stride = bd.Stride;
      scan0 = bd.Scan0;
      pixelFormat = (int) bd.PixelFormat;
      // Reserved is not copied from the source and always starts at zero.
      reserved = 0;
    }
  }

  internal class ColorPalette
  {
    private Color[] entries;
    public Color[] Entries
    {
      get
      {
        return entries;
      }
    }

    private int flags;
    public int Flags
    {
      get
      {
        return flags;
      }
    }

    internal ColorPalette() : this(0)
    {
    }

    internal ColorPalette(int count) 
    {
      entries = new Color[count];
      flags = 0;
    }

    /// <summary>
    /// Expects flags at offset 0, the count at offset 4 and colour i at offset 8 + 4*i. The
    /// existing entries array is replaced by one sized to the count that was read.
    /// </summary>
    internal void ConvertFromMemory(IntPtr memory)
    {
      flags = Marshal.ReadInt32(memory);
      int count = Marshal.ReadInt32((IntPtr) (((long) memory) + 4L));
      entries = new Color[count];
      for (int i = 0; i < count; i++)
      {
        int argb = Marshal.ReadInt32((IntPtr) (((long) memory) + (8L + (i * 4))));
        entries[i] = Color.FromArgb(argb);
      }
    }

    internal IntPtr ConvertToMemory()
    {
      // The caller owns the returned block and must release it with Marshal.FreeCoTaskMem. Each of
      // flags, count and every entry takes 4 bytes, so 3 colours need 4*(2+3) = 20 bytes.
      IntPtr dest = Marshal.AllocCoTaskMem(4 * (2 + entries.Length));
      Marshal.WriteInt32(dest, 0, flags);
      Marshal.WriteInt32((IntPtr) (((long) dest) + 4L), 0, entries.Length);
      for (int i = 0; i < entries.Length; i++)
      {
        Marshal.WriteInt32((IntPtr) (((long) dest) + (4 * (i + 2))), 0, entries[i].ToArgb());
      }
      return dest;
    }
  }
  #endregion Internal structures
}
