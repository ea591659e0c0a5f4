namespace EvreRex.Common.Drawing
{
    using System;
    using System.Runtime.InteropServices;
    using EvreRex.Common.Drawing.Native;

    /// <summary>
    /// Result codes of the GDI+ flat API, in the library's order.
    /// </summary>
    public enum GpStatus
    {
        Ok = 0,
        GenericError = 1,
        InvalidParameter = 2,
        OutOfMemory = 3,
        ObjectBusy = 4,
        InsufficientBuffer = 5,
        NotImplemented = 6,
        Win32Error = 7,
        WrongState = 8,
        Aborted = 9,
        FileNotFound = 10,
        ValueOverflow = 11,
        AccessDenied = 12,
        UnknownImageFormat = 13,
        FontFamilyNotFound = 14,
        FontStyleNotFound = 15,
        NotTrueTypeFont = 16,
        UnsupportedGdiplusVersion = 17,
        GdiplusNotInitialized = 18,
        PropertyNotFound = 19,
        PropertyNotSupported = 20
    }

    /// <summary>
    /// The GDI+ flat API functions the wrappers call (gdiplus.dll on the device and on Windows,
    /// libgdiplus under Mono).
    /// </summary>
    internal static class PInvoke
    {
        private const string GdiPlus = "gdiplus";

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipCreateFromHDC(IntPtr hdc, out GpGraphics graphics);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDeleteGraphics(GpGraphics graphics);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipSetSmoothingMode(GpGraphics graphics, SmoothingMode smoothingMode);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDrawLineI(GpGraphics graphics, GpPen pen, int x1, int y1, int x2, int y2);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDrawLines(GpGraphics graphics, GpPen pen, GpPointF[] points, int count);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDrawEllipse(GpGraphics graphics, GpPen pen, float x, float y, float width, float height);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipFillEllipse(GpGraphics graphics, GpBrush brush, float x, float y, float width, float height);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipFillPolygon(GpGraphics graphics, GpBrush brush, GpPointF[] points, int count, FillMode fillMode);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDrawPath(GpGraphics graphics, GpPen pen, IntPtr path);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipFillPath(GpGraphics graphics, GpBrush brush, IntPtr path);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipCreatePen1(int argb, float width, Unit unit, out GpPen pen);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDeletePen(GpPen pen);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipCreateSolidFill(int argb, out GpBrush brush);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipCreateLineBrushFromRect(ref GpRectF rect, int argb1, int argb2, LinearGradientMode mode, WrapMode wrapMode, out GpBrush brush);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipSetLinePresetBlend(GpBrush brush, int[] blend, float[] positions, int count);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipCloneBrush(GpBrush brush, out GpBrush cloneBrush);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDeleteBrush(GpBrush brush);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipGetBrushType(GpBrush brush, out BrushType type);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipCreatePath(FillMode fillMode, out IntPtr path);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDeletePath(IntPtr path);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipAddPathArc(IntPtr path, float x, float y, float width, float height, float startAngle, float sweepAngle);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipAddPathLine(IntPtr path, float x1, float y1, float x2, float y2);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipClosePathFigure(IntPtr path);

        [DllImport(GdiPlus, EntryPoint = "GdipCreateCustomLineCap")]
        private static extern GpStatus GdipCreateCustomLineCapNative(IntPtr fillPath, IntPtr strokePath, LineCap baseCap, float baseInset, out GpCustomLineCap customCap);

        /// <summary>
        /// Either path may be null; it is passed on as a null native path.
        /// </summary>
        internal static GpStatus GdipCreateCustomLineCap(GpPath fillPath, GpPath strokePath, LineCap baseCap, float baseInset, out GpCustomLineCap customCap)
        {
            return GdipCreateCustomLineCapNative(fillPath == null ? IntPtr.Zero : (IntPtr)fillPath,
                strokePath == null ? IntPtr.Zero : (IntPtr)strokePath, baseCap, baseInset, out customCap);
        }

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipDeleteCustomLineCap(GpCustomLineCap customCap);

        [DllImport(GdiPlus)]
        internal static extern GpStatus GdipSetCustomLineCapStrokeCaps(GpCustomLineCap customCap, GpLineCap startCap, GpLineCap endCap);
    }
}

namespace EvreRex.Common.Drawing.Native
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Passed to GdiplusStartup by reference, as the native function expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class GdiplusStartupInput
    {
        public int GdiplusVersion = 1;
        public IntPtr DebugEventCallback = IntPtr.Zero;
        public int SuppressBackgroundThread = 0;
        public int SuppressExternalCodecs = 0;
    }

    public struct GpPoint
    {
        public int X;
        public int Y;

        public GpPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct GpPointF
    {
        public float X;
        public float Y;

        public GpPointF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct GpRectF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public GpRectF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public enum GpLineCap
    {
        Flat = 0,
        Square = 1,
        Round = 2,
        Triangle = 3
    }

    public struct GpGraphics
    {
        private IntPtr ptr;
        public static explicit operator IntPtr(GpGraphics obj) { return obj.ptr; }
    }

    public struct GpPen
    {
        private IntPtr ptr;
        public static explicit operator IntPtr(GpPen obj) { return obj.ptr; }
    }

    public struct GpBrush
    {
        private IntPtr ptr;
        public static explicit operator IntPtr(GpBrush obj) { return obj.ptr; }
    }

    public struct GpCustomLineCap
    {
        private IntPtr ptr;
        public static explicit operator IntPtr(GpCustomLineCap obj) { return obj.ptr; }
    }

    /// <summary>
    /// A class, so "no path" can be written as null; the flat API is handed its pointer.
    /// </summary>
    public class GpPath
    {
        internal IntPtr ptr;
        public static explicit operator IntPtr(GpPath obj) { return obj.ptr; }
    }
}
