namespace EvreRex.Common.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using EvreRex.Common.Drawing.Native;

    /// <summary>
    /// A GDI+ graphics object over a device context, for antialiased drawing that the basic
    /// graphics path cannot do.
    /// </summary>
    public class GraphicsPlus : IDisposable
    {
        internal GpGraphics nativeGraphics;
        protected GpStatus lastResult;

        public GraphicsPlus(IntPtr hdc)
        {
            lastResult = PInvoke.GdipCreateFromHDC(hdc, out nativeGraphics);
        }

        public static GraphicsPlus FromHDC(IntPtr hdc)
        {
            return new GraphicsPlus(hdc);
        }

        public GpStatus GetLastStatus()
        {
            GpStatus lastStatus = lastResult;
            lastResult = GpStatus.Ok;
            return lastStatus;
        }

        public GpStatus SetSmoothingMode(SmoothingMode smoothingMode)
        {
            return SetStatus(PInvoke.GdipSetSmoothingMode(nativeGraphics, smoothingMode));
        }

        public GpStatus DrawLine(PenPlus pen, GpPoint pt1, GpPoint pt2)
        {
            return SetStatus(PInvoke.GdipDrawLineI(nativeGraphics, pen.nativePen, pt1.X, pt1.Y, pt2.X, pt2.Y));
        }

        public GpStatus DrawLines(PenPlus pen, GpPointF[] points)
        {
            return SetStatus(PInvoke.GdipDrawLines(nativeGraphics, pen.nativePen, points, points.Length));
        }

        public GpStatus DrawEllipse(PenPlus pen, float x, float y, float width, float height)
        {
            return SetStatus(PInvoke.GdipDrawEllipse(nativeGraphics, pen.nativePen, x, y, width, height));
        }

        public GpStatus FillEllipse(BrushPlus brush, float x, float y, float width, float height)
        {
            return SetStatus(PInvoke.GdipFillEllipse(nativeGraphics, brush.nativeBrush, x, y, width, height));
        }

        /// <summary>
        /// The circle's box starts at (x, y) and is diameter wide and high.
        /// </summary>
        public GpStatus DrawCircle(PenPlus pen, float x, float y, float diameter)
        {
            return DrawEllipse(pen, x, y, diameter, diameter);
        }

        public GpStatus FillPolygon(BrushPlus brush, GpPointF[] points)
        {
            return SetStatus(PInvoke.GdipFillPolygon(nativeGraphics, brush.nativeBrush, points, points.Length, FillMode.FillModeAlternate));
        }

        public GpStatus DrawPath(PenPlus pen, GraphicsPath path)
        {
            return SetStatus(PInvoke.GdipDrawPath(nativeGraphics, pen.nativePen, (IntPtr)path.nativePath));
        }

        public GpStatus FillPath(BrushPlus brush, GraphicsPath path)
        {
            return SetStatus(PInvoke.GdipFillPath(nativeGraphics, brush.nativeBrush, (IntPtr)path.nativePath));
        }

        public GpStatus DrawRoundRectangle(PenPlus pen, float x, float y, float width, float height, float radius)
        {
            return DrawRoundRectangle(pen, x, y, width, height, RectCorners.All, radius);
        }

        public GpStatus DrawRoundRectangle(PenPlus pen, float x, float y, float width, float height, RectCorners corners, float radius)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddRoundRectangle(x, y, width, height, corners, radius);
                return DrawPath(pen, path);
            }
        }

        public GpStatus GradientFillRoundRectangle(GradientTemplate template, RectangleF rect, float radius)
        {
            return GradientFillRoundRectangle(template, rect.X, rect.Y, rect.Width, rect.Height, RectCorners.All, radius);
        }

        /// <summary>
        /// Fills the rounded shape with a linear gradient over the whole box, its colours placed
        /// at the template's stops.
        /// </summary>
        public GpStatus GradientFillRoundRectangle(GradientTemplate template, float x, float y, float width, float height, RectCorners corners, float radius)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddRoundRectangle(x, y, width, height, corners, radius);
                using (BrushPlus brush = template.CreateBrush(new GpRectF(x, y, width, height)))
                {
                    if (brush.GetLastStatus() != GpStatus.Ok)
                    {
                        return SetStatus(GpStatus.InvalidParameter);
                    }
                    return FillPath(brush, path);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if ((IntPtr)nativeGraphics != IntPtr.Zero)
            {
                PInvoke.GdipDeleteGraphics(nativeGraphics);
                nativeGraphics = new GpGraphics();
            }
        }

        ~GraphicsPlus()
        {
            Dispose(false);
        }

        private GpStatus SetStatus(GpStatus status)
        {
            if (status != GpStatus.Ok)
                return (lastResult = status);
            return status;
        }
    }

    public class PenPlus : IDisposable
    {
        internal GpPen nativePen;
        protected GpStatus lastResult;

        public PenPlus(Color color, float width)
        {
            lastResult = PInvoke.GdipCreatePen1(color.ToArgb(), width, Unit.UnitWorld, out nativePen);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if ((IntPtr)nativePen != IntPtr.Zero)
            {
                PInvoke.GdipDeletePen(nativePen);
                nativePen = new GpPen();
            }
        }

        ~PenPlus()
        {
            Dispose(false);
        }
    }

    public class SolidBrushPlus : BrushPlus
    {
        public SolidBrushPlus(Color color)
        {
            GpBrush brush;
            lastResult = PInvoke.GdipCreateSolidFill(color.ToArgb(), out brush);
            SetNativeBrush(brush);
        }
    }

    public class GraphicsPath : IDisposable
    {
        internal GpPath nativePath = new GpPath();
        protected GpStatus lastResult;

        public GraphicsPath()
        {
            lastResult = PInvoke.GdipCreatePath(FillMode.FillModeAlternate, out nativePath.ptr);
        }

        /// <summary>
        /// Adds a closed figure: a quarter arc of the given radius at each corner in corners, a
        /// square corner elsewhere. The radius is not fitted to the box.
        /// </summary>
        public void AddRoundRectangle(float x, float y, float width, float height, RectCorners corners, float radius)
        {
            IntPtr path = nativePath.ptr;
            float d = 2 * radius;
            if ((corners & RectCorners.TopLeft) != 0 && radius > 0)
                PInvoke.GdipAddPathArc(path, x, y, d, d, 180, 90);
            else
                PInvoke.GdipAddPathLine(path, x, y, x, y);
            if ((corners & RectCorners.TopRight) != 0 && radius > 0)
                PInvoke.GdipAddPathArc(path, x + width - d, y, d, d, 270, 90);
            else
                PInvoke.GdipAddPathLine(path, x + width, y, x + width, y);
            if ((corners & RectCorners.BottomRight) != 0 && radius > 0)
                PInvoke.GdipAddPathArc(path, x + width - d, y + height - d, d, d, 0, 90);
            else
                PInvoke.GdipAddPathLine(path, x + width, y + height, x + width, y + height);
            if ((corners & RectCorners.BottomLeft) != 0 && radius > 0)
                PInvoke.GdipAddPathArc(path, x, y + height - d, d, d, 90, 90);
            else
                PInvoke.GdipAddPathLine(path, x, y + height, x, y + height);
            lastResult = PInvoke.GdipClosePathFigure(path);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (nativePath.ptr != IntPtr.Zero)
            {
                PInvoke.GdipDeletePath(nativePath.ptr);
                nativePath.ptr = IntPtr.Zero;
            }
        }

        ~GraphicsPath()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// A colour at a position along a gradient, in percent of its length.
    /// </summary>
    public struct InkPosition
    {
        public int Position;
        public Color Color;

        public InkPosition(int position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    /// <summary>
    /// The stops and the direction of a multi-colour linear gradient.
    /// </summary>
    public class GradientTemplate
    {
        private readonly List<InkPosition> m_Positions = new List<InkPosition>();

        public GradientFillDirection FillDirection = GradientFillDirection.TopToBottom;

        public void Add(InkPosition position)
        {
            m_Positions.Add(position);
        }

        public InkPosition[] Positions
        {
            get { return m_Positions.ToArray(); }
        }

        /// <summary>
        /// A gradient brush over rect with the stops in the order they were added.
        /// </summary>
        internal BrushPlus CreateBrush(GpRectF rect)
        {
            LinearGradientMode mode = (FillDirection == GradientFillDirection.LeftToRight)
                ? LinearGradientMode.LinearGradientModeHorizontal
                : LinearGradientMode.LinearGradientModeVertical;
            int count = m_Positions.Count;
            int[] colors = new int[count];
            float[] positions = new float[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = m_Positions[i].Color.ToArgb();
                positions[i] = m_Positions[i].Position / 100F;
            }
            GpBrush brush;
            GpStatus status = PInvoke.GdipCreateLineBrushFromRect(ref rect, colors[0], colors[count - 1], mode, WrapMode.WrapModeTileFlipXY, out brush);
            if (status == GpStatus.Ok && count > 2)
            {
                status = PInvoke.GdipSetLinePresetBlend(brush, colors, positions, count);
            }
            return new BrushPlus(brush, status);
        }
    }
}
