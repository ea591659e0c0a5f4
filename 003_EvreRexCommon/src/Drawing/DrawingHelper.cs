/*
 * Draws circles, ellipses, lines, polygons and rounded rectangles on a System.Drawing Graphics,
 * and picks a GDI+ path or a plain path on every call. Each public draw method checks the static
 * m_TurnOffGDIPlus flag and GdipInitAndDispose.GdiPlusSupported. If either rules GDI+ out, the
 * method draws with System.Drawing pens and brushes or hands off to DrawingHelperWinCE. Otherwise
 * a WM method takes the Graphics' device context, wraps it in a GraphicsPlus, draws, and releases
 * the context. The constructor starts GDI+ unless settings disable it, and Dispose or DeInitialize
 * shuts it down with the stored token. SetSmoothingMode stores a mode that the GDI+ polygon, line
 * and rounded-rectangle paths apply before drawing.
 */
namespace EvreRex.Common.Drawing
{
#pragma warning disable 1591
using System;
using EvreRex.Common.Drawing.Native;
using EvreRex.Common.Environment;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Owns a GDI+ startup token from construction until Dispose. Because the routing flag is static,
/// the most recently constructed instance decides the path for every instance.
/// </summary>
public class DrawingHelper : IDisposable
{
    /// <summary>
    /// Static, so every constructor call overwrites it for all instances. When true, every draw
    /// method takes the plain path, and both startup and shutdown are skipped.
    /// </summary>
    internal static bool m_TurnOffGDIPlus = false;

    /// <summary>
    /// Token returned by GdiplusStartup. IntPtr.Zero means this instance has not started GDI+ or
    /// has already shut it down, and it prevents a second startup or a second shutdown.
    /// </summary>
    private IntPtr m_GDIPlusToken = IntPtr.Zero;
    private GdiplusStartupOutput m_GDIPlusOutput;
    /// <summary>
    /// Applied through GraphicsPlus.SetSmoothingMode in the GDI+ paths. It keeps the enum's default
    /// value until SetSmoothingMode is called.
    /// </summary>
    private SmoothingMode m_SmoothingMode;

    /// <summary>
    /// Set by Dispose(bool), so a repeated Dispose call does not shut GDI+ down again.
    /// </summary>
    private bool disposed = false;

    public DrawingHelper()
    {
        // The field is static, so reading the setting here changes routing for all existing
        // instances too, not just this one.
        m_TurnOffGDIPlus = WinCESettings.DisableGdiPlus;
        if (m_TurnOffGDIPlus)
        {
            return;
        }

        StartupGdiPlusIfNecessary();
    }

    private void StartupGdiPlusIfNecessary()
    {
        // A zero token means no startup has yet given this instance a token.
        if (m_GDIPlusToken == IntPtr.Zero)
        {
            // If GdiplusStartup hits a MissingMethodException, the token stays zero and
            // GdiPlusSupported becomes NotPresent, so later draws on any instance take the plain
            // path.
            GdipInitAndDispose.GdiplusStartup(out m_GDIPlusToken, new GdiplusStartupInput(), out m_GDIPlusOutput);
        }
    }

    [Obsolete("Please use Dispose method")]
    public void DeInitialize()
    {
        if (m_TurnOffGDIPlus)
        {
            return;
        }

        if (m_GDIPlusToken != IntPtr.Zero)
        {
            GdipInitAndDispose.GdiplusShutdown(m_GDIPlusToken);
            // Zeroing the token keeps Dispose from passing the same token to GdiplusShutdown a
            // second time.
            m_GDIPlusToken = IntPtr.Zero;
        }
    }

    public void Dispose()
    {
        // Call Dispose with true.
        Dispose(true);

        // Take yourself off of the Finalization queue
        // to prevent finalization code for this object
        // from executing a second time.
        GC.SuppressFinalize(this);
    }

    public void DrawCircle(Graphics gr,
        Color aColor,
        Rectangle aRect,
        float lineWidth)
    {
        // NotYetChecked and Present both select the GDI+ path. Only the settings flag or a
        // recorded NotPresent selects the plain path, and every public draw method uses this same
        // test.
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            DrawCircleCE(gr, aColor, aRect, lineWidth);
        }
        else
        {
            DrawCircleWM(gr, aColor, aRect, lineWidth);
        }
    }

    public void DrawEllipse(Graphics gr,
        Color aColor,
        Rectangle aRect,
        float lineWidth)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            // Plain path: a System.Drawing pen is created and disposed for this one call, without
            // going through DrawingHelperWinCE.
            using (Pen pen = new Pen(aColor, lineWidth))
            {
                gr.DrawEllipse(pen, aRect);
            }
        }
        else
        {
            DrawElipseWM(gr, aColor, aRect, lineWidth);
        }
    }

    public void DrawLine(Graphics gr, Color aColor, float x1, float y1, float x2, float y2, float lineWidth)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            using (Pen pen = new Pen(aColor, lineWidth))
            {
                // The float coordinates are truncated toward zero, so 2.7 becomes 2 and -2.7
                // becomes -2.
                gr.DrawLine(pen, (int)x1, (int)y1, (int)x2, (int)y2);
            }
        }
        else
        {
            DrawLineWM(gr, aColor, x1, y1, x2, y2, lineWidth);
        }
    }

    public void DrawLines(Graphics gr,
        Point[] aPoints,
        Color aColor,
        float aPenWidth)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            DrawLinesCE(gr, aPoints, aColor, aPenWidth);
        }
        else
        {
            DrawLinesWM(gr, aPoints, aColor, aPenWidth);
        }
    }

    public void DrawRoundedRect(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        Color aBorderColor,
        float aPenWidth)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            DrawRoundedRectCE(gr, aRect, aRadius, aBorderColor, aPenWidth);
        }
        else
        {
            DrawRoundedRectWM(gr, aRect, aRadius, aBorderColor, aPenWidth);
        }
    }

    public void FillCircle(
        Graphics gr,
        Rectangle aRect,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            DrawingHelperWinCE.FillCircle(gr, aRect, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillCircleWM(gr, aRect, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
    }

    public void FillEllipse(Graphics gr, Color aColor, Rectangle aRect)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            using (SolidBrush brush = new SolidBrush(aColor))
            {
                gr.FillEllipse(brush, aRect);
            }
        }
        else
        {
            FillElipseWM(gr, aColor, aRect);
        }
    }

    public void FillPolygon(Graphics gr, Color aColor, Point[] aPoints)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            using (SolidBrush brush = new SolidBrush(aColor))
            {
                gr.FillPolygon(brush, aPoints);
            }
        }
        else
        {
            // Until ReleaseHdc, all drawing goes through GraphicsPlus on this device context and
            // none through the Graphics object itself.
            IntPtr hdc = gr.GetHdc();

            using (GraphicsPlus gp = GraphicsPlus.FromHDC(hdc))
            {
                // The GDI+ call takes float points, so each integer Point is copied into a
                // GpPointF array of the same length.
                GpPointF[] points = new GpPointF[aPoints.Length];
                for (int i = 0; i < aPoints.Length; i++)
                {
                    points[i] = new GpPointF(aPoints[i].X, aPoints[i].Y);
                }

                // Applies the mode stored by SetSmoothingMode to this GraphicsPlus only; the
                // caller's Graphics is not changed.
                gp.SetSmoothingMode(m_SmoothingMode);

                using (SolidBrushPlus brush = new SolidBrushPlus(aColor))
                {
                        gp.FillPolygon(brush, points);
                }
            }

            // Runs after the using block, so the GraphicsPlus is disposed before the device
            // context it wraps is handed back.
            gr.ReleaseHdc(hdc);
        }
    }

    public void FillRoundedRectangleUpper(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            FillRoundedRectUpperCE(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillRoundedRectUpperWM(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
    }
    public void FillRoundedRectangleLower(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            FillRoundedRectLowerCE(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillRoundedRectLowerWM(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
    }

    public void FillRoundedRectangleLeft(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            FillRoundedRectLeftCE(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillRoundedRectLeftWM(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
    }

    [Obsolete("Please use FillRoundedRectangleLeft")]
    public void FillRoundedRectLeftTB(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor)
    {
        // Keeps the old signature working by fixing the pen width at 1 and the gradient direction
        // at top to bottom.
        FillRoundedRectangleLeft(gr, aRect, aRadius, aGradientTemplate, aBorderColor, 1, GradientFillDirection.TopToBottom);
    }

    public void FillRoundedRectangleRight(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            FillRoundedRectRightCE(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillRoundedRectRightWM(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth,  aFillDirection);
        }
    }

    [Obsolete("Please use FillRoundedRectangleRight")]
    public void FillRoundedRectRightTB(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor)
    {
        // Same mapping as the left variant: pen width 1 and a top-to-bottom gradient.
        FillRoundedRectangleRight(gr, aRect, aRadius, aGradientTemplate, aBorderColor, 1, GradientFillDirection.TopToBottom);
    }

    public void FillRoundedRect(
        Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        if (m_TurnOffGDIPlus || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            FillRoundedRectCE(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillRoundedRectWM(gr, aRect, aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }
    }

    public void SetSmoothingMode(SmoothingMode aSmoothingMode)
    {
        // If GDI+ is known to be missing, the mode is not stored and the previous value stays. The
        // settings flag is not checked here.
        if (GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
        {
            return;
        }
        m_SmoothingMode = aSmoothingMode;
    }

    /// <summary>
    /// Turns the four InkColor colors into gradient stops. Color1 goes at 0 and Color4 at 100.
    /// Color2 is added at 49 and Color3 at 50 only when they are not Color.Empty. With both middle
    /// colors empty the template has two stops; with all four set it has four, in ascending order.
    /// </summary>
    private GradientTemplate ConvertToGradientTemplate(InkColor aGradientTemplate, GradientFillDirection aFillDirection)
    {
        GradientTemplate gtemp = new GradientTemplate();
        gtemp.FillDirection = aFillDirection;
        gtemp.Add(new InkPosition(0, aGradientTemplate.Color1));
        if (!aGradientTemplate.Color2.Equals(Color.Empty))
        {
            gtemp.Add(new InkPosition(49, aGradientTemplate.Color2));
        }
        if (!aGradientTemplate.Color3.Equals(Color.Empty))
        {
            gtemp.Add(new InkPosition(50, aGradientTemplate.Color3));
        }
        gtemp.Add(new InkPosition(100, aGradientTemplate.Color4));
        return gtemp;
    }

    private void DrawLineWM(Graphics gr, Color aColor, float x1, float y1, float x2, float y2, float lineWidth)
    {
        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus gp = GraphicsPlus.FromHDC(hdc))
        {
            gp.SetSmoothingMode(m_SmoothingMode);

            using (PenPlus pen = new PenPlus(aColor, lineWidth))
            {
                // Same truncation as the plain path, so both paths hit the same pixel coordinates
                // for the same input.
                gp.DrawLine(pen, new GpPoint((int)x1, (int)y1), new GpPoint((int)x2, (int)y2));
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void DrawLinesWM(Graphics gr, Point[] aPath, Color aColor, float aPenWidth)
    {
        // Copies each integer point into the float array that GraphicsPlus.DrawLines takes.
        GpPointF[] points = new GpPointF[aPath.Length];
        for (int i = 0; i < aPath.Length; i++)
        {
            points[i].X = aPath[i].X;
            points[i].Y = aPath[i].Y;
        }
        
        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus gp = GraphicsPlus.FromHDC(hdc))
        {
            using (PenPlus pen = new PenPlus(aColor, aPenWidth))
            {
                gp.DrawLines(pen, points);
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void DrawLinesCE(Graphics gr, Point[] aPath, Color aColor, float aPenWidth)
    {
        using (Pen pen = new Pen(aColor, aPenWidth))
        {
            // The integer points go straight to System.Drawing without conversion.
            gr.DrawLines(pen, aPath);
        }
    }

    private void FillRoundedRectLeftWM(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        // Float copy of the rectangle used for the border outline; the fill uses the integer
        // fields of aRect.
        RectangleF rect = aRect;

        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus player = new GraphicsPlus(hdc))
        {
            player.SetSmoothingMode(m_SmoothingMode);

            GradientTemplate gtemp = ConvertToGradientTemplate(aGradientTemplate, aFillDirection);

            /// Radius has to be changed
            /// to fit with the height/width.
            float radius = aRadius;
            // aRect.Width / 2 is integer division. A width of 21 gives a cap of 10, so a requested
            // radius of 15 becomes 10, and so does 10.5.
            if (aRadius > aRect.Width / 2)
            {
                radius = aRect.Width / 2;
            }

            /// First fill the rect.
            player.GradientFillRoundRectangle(
                gtemp,
                aRect.X,
                aRect.Y,
                aRect.Width,
                aRect.Height,
                RectCorners.RectCornersLeft,
                radius);

            /// Second draw the outline for rect border.
            if (!Color.Transparent.Equals(aBorderColor))
            {
                // The border uses the same corners and radius as the fill, so the outline follows
                // the fill's curve. It is drawn after the fill so it sits on top, and it is
                // skipped when the color equals Color.Transparent.
                using (PenPlus pen = new PenPlus(aBorderColor, aPenWidth))
                {
                    player.DrawRoundRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height, RectCorners.RectCornersLeft, radius);
                }
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void FillRoundedRectLeftCE(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        DrawingHelperWinCE.RoundRectCorners theStyle = DrawingHelperWinCE.RoundRectCorners.RoundRectCornersLeft;
        // The radius is truncated to int for the plain path, so 7.9 becomes 7. The corner style
        // comes from DrawingHelperWinCE's own enum rather than RectCorners.
        DrawingHelperWinCE.FillRoundRectangle(gr, aRect, (int)aRadius, theStyle, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
    }

    private void FillRoundedRectRightWM(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        RectangleF rect = aRect;

        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus player = new GraphicsPlus(hdc))
        {
            player.SetSmoothingMode(m_SmoothingMode);

            GradientTemplate gtemp = ConvertToGradientTemplate(aGradientTemplate, aFillDirection);

            /// Radius has to be changed
            /// to fit with the height/width.
            float radius = aRadius;
            // Same integer cap as the left variant: a width of 30 limits the radius to 15.
            if (aRadius > aRect.Width / 2)
            {
                radius = aRect.Width / 2;
            }

            /// First fill the rect.
            player.GradientFillRoundRectangle(gtemp,
                aRect.X,
                aRect.Y,
                aRect.Width,
                aRect.Height,
                RectCorners.RectCornersRight,
                radius);

            /// Second draw the outline for rect border.
            if (!Color.Transparent.Equals(aBorderColor))
            {
                using (PenPlus pen = new PenPlus(aBorderColor, aPenWidth))
                {
                    player.DrawRoundRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height, RectCorners.RectCornersRight, radius);
                }
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void FillRoundedRectRightCE(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        DrawingHelperWinCE.RoundRectCorners theStyle = DrawingHelperWinCE.RoundRectCorners.RoundRectCornersRight;
        // The radius is truncated to int here as well, and the right-corner style is passed.
        DrawingHelperWinCE.FillRoundRectangle(gr, aRect, (int)aRadius, theStyle, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
    }

    private void FillRoundedRectLowerWM(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        RectangleF rect = aRect;

        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus player = new GraphicsPlus(hdc))
        {
            player.SetSmoothingMode(m_SmoothingMode);

            // The gradient template is rebuilt on every call, so changes to the InkColor show up
            // on the next draw.
            GradientTemplate gtemp = ConvertToGradientTemplate(aGradientTemplate, aFillDirection);

            /// First fill the rect.
            player.GradientFillRoundRectangle(
                gtemp,
                aRect.X,
                aRect.Y,
                aRect.Width,
                aRect.Height,
                RectCorners.RectCornersBottom,
                aRadius);

            /// Second draw the outline for rect border.
            if (!Color.Transparent.Equals(aBorderColor))
            {
                using (PenPlus pen = new PenPlus(aBorderColor, aPenWidth))
                {
                    player.DrawRoundRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height, RectCorners.RectCornersBottom, aRadius);
                }
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void FillRoundedRectLowerCE(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        DrawingHelperWinCE.RoundRectCorners theStyle = DrawingHelperWinCE.RoundRectCorners.RoundRectCornersBottom;
        DrawingHelperWinCE.FillRoundRectangle(gr, aRect, (int)aRadius, theStyle, aGradientTemplate, aBorderColor, 1, aFillDirection);
    }

    private void FillRoundedRectUpperWM(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        RectangleF rect = aRect;

        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus player = new GraphicsPlus(hdc))
        {
            player.SetSmoothingMode(m_SmoothingMode);

            GradientTemplate gtemp = ConvertToGradientTemplate(aGradientTemplate, aFillDirection);

            /// Radius has to be changed
            /// to fit with the height/width.
            float radius = aRadius;
            // The top corners are capped by half the height instead of the width. A height of 12
            // with a requested radius of 8 draws with radius 6.
            if (aRadius > aRect.Height / 2)
            {
                radius = aRect.Height / 2;
            }

            /// First fill the rect.
            player.GradientFillRoundRectangle(
                gtemp,
                aRect.X,
                aRect.Y,
                aRect.Width,
                aRect.Height,
                RectCorners.RectCornersTop,
                radius);

            /// Second draw the outline for rect border.
            if (!Color.Transparent.Equals(aBorderColor))
            {
                using (PenPlus pen = new PenPlus(aBorderColor, aPenWidth))
                {
                    player.DrawRoundRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height, RectCorners.RectCornersTop, radius);
                }
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void FillRoundedRectUpperCE(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        DrawingHelperWinCE.RoundRectCorners theStyle = DrawingHelperWinCE.RoundRectCorners.RoundRectCornersTop;
        // Maps to the top-corner style of DrawingHelperWinCE, with the radius truncated to int.
        DrawingHelperWinCE.FillRoundRectangle(gr, aRect, (int)aRadius, theStyle, aGradientTemplate, aBorderColor, 1, aFillDirection);
    }

    private void FillRoundedRectWM(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        // This path rounds all four corners, using the fill and border overloads that take no
        // RectCorners argument, and passes the radius on as given.
        RectangleF rect = aRect;
        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus player = new GraphicsPlus(hdc))
        {
            player.SetSmoothingMode(m_SmoothingMode);

            GradientTemplate gtemp = ConvertToGradientTemplate(aGradientTemplate, aFillDirection);

            /// First fill the rect.
            player.GradientFillRoundRectangle(gtemp, rect, aRadius);

            /// Second draw the outline for rect border.
            if (!Color.Transparent.Equals(aBorderColor))
            {
                using (PenPlus pen = new PenPlus(aBorderColor, aPenWidth))
                {
                    player.DrawRoundRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height, aRadius);
                }
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void FillRoundedRectCE(Graphics gr,
        Rectangle aRect,
        float aRadius,
        InkColor aGradientTemplate,
        Color aBorderColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        // Calls the FillRoundRectangle overload that takes no corner style, with the radius
        // truncated to int.
        DrawingHelperWinCE.FillRoundRectangle(gr, aRect, (int)aRadius, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
    }

    private void DrawRoundedRectWM(Graphics gr,
        Rectangle aRect,
        float aRadius,
        Color aBorderColor,
        float aPenWidth)
    {
        RectangleF rect = aRect;

        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus player = new GraphicsPlus(hdc))
        {
            player.SetSmoothingMode(m_SmoothingMode);

            using (PenPlus pen = new PenPlus(aBorderColor, aPenWidth))
            {
                // Draws only the outline; nothing is filled in this path.
                player.DrawRoundRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height, aRadius);
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void DrawRoundedRectCE(Graphics gr,
        Rectangle aRect,
        float aRadius,
        Color aBorderColor,
        float aPenWidth)
    {
        // The plain path truncates the radius to int before passing it on.
        DrawingHelperWinCE.DrawRoundRectangle(gr, aRect, (int)aRadius, aBorderColor, aPenWidth);
    }

    private void DrawElipseWM(Graphics gr,
        Color aColor,
        Rectangle aRect,
        float aPenWidth)
    {
        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus gp = GraphicsPlus.FromHDC(hdc))
        {
            using (PenPlus pen = new PenPlus(aColor, aPenWidth))
            {
                gp.DrawEllipse(pen, aRect.X, aRect.Y, aRect.Width, aRect.Height);
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void FillElipseWM(Graphics gr, Color aColor, Rectangle aRect)
    {
        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus gp = GraphicsPlus.FromHDC(hdc))
        {
            using (SolidBrushPlus brush = new SolidBrushPlus(aColor))
            {
                gp.FillEllipse(brush, aRect.X, aRect.Y, aRect.Width, aRect.Height);
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void DrawCircleWM(Graphics gr,
        Color aColor,
        Rectangle aRect,
        float lineWidth)
    {
        IntPtr hdc = gr.GetHdc();

        using (GraphicsPlus gp = GraphicsPlus.FromHDC(hdc))
        {
            // Forces anti-aliasing for circles whatever m_SmoothingMode holds.
            gp.SetSmoothingMode(SmoothingMode.SmoothingModeAntiAlias);

            using (PenPlus pen = new PenPlus(aColor, lineWidth))
            {
                // Passes the shorter side with the rectangle's top-left corner. A 40×30 rect and a
                // 30×40 rect both pass 30.
                if (aRect.Height <= aRect.Width)
                {
                    gp.DrawCircle(pen, aRect.X, aRect.Y, aRect.Height);
                }
                else
                {
                    gp.DrawCircle(pen, aRect.X, aRect.Y, aRect.Width);
                }
            }
        }

        gr.ReleaseHdc(hdc);
    }

    private void DrawCircleCE(Graphics gr,
        Color aColor,
        Rectangle aRect,
        float lineWidth)
    {
        // Shrinks the longer side to match the shorter one, so 40×30 becomes 30×30 at the same X
        // and Y, and DrawEllipse then draws a circle.
        Rectangle rect = new Rectangle(aRect.X, aRect.Y, aRect.Width, aRect.Height);
        if (aRect.Height <= aRect.Width)
        {
            rect.Width = rect.Height;
        }
        else
        {
            rect.Height = rect.Width;
        }
        using (Pen pen = new Pen(aColor, lineWidth))
        {
            gr.DrawEllipse(pen, rect);
        }
    }

    private void FillCircleWM(Graphics gr,
        Rectangle aRect,
        InkColor aGradientTemplate,
        Color aBordeColor,
        float aPenWidth,
        GradientFillDirection aFillDirection)
    {
        // Fills a square of the shorter side with a corner radius of half that side. For 40×30
        // that is a 30×30 square with radius 15. An odd side of 31 also gives radius 15, because
        // of integer division.
        if (aRect.Height <= aRect.Width)
        {
            FillRoundedRectWM(gr , new Rectangle(aRect.X, aRect.Y, aRect.Height, aRect.Height), aRect.Height / 2, aGradientTemplate,
            aBordeColor, aPenWidth, aFillDirection);
        }
        else
        {
            FillRoundedRectWM(gr, new Rectangle(aRect.X, aRect.Y, aRect.Width, aRect.Width), aRect.Width / 2, aGradientTemplate,
           aBordeColor, aPenWidth, aFillDirection);
        }
    }

    /// <summary>
    /// The disposing argument is not read; shutdown depends only on the settings flag, the token
    /// and the disposed flag. An override should call this base method so the token is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // Check to see if Dispose has already been called.
        if (!this.disposed)
        {
            if (!m_TurnOffGDIPlus && m_GDIPlusToken != IntPtr.Zero)
            {
                GdipInitAndDispose.GdiplusShutdown(m_GDIPlusToken);
                m_GDIPlusToken = IntPtr.Zero;
            }
        }
        // Set outside the check, so it is true after any Dispose call, including when GDI+ was
        // never started.
        disposed = true;
    }

}
#pragma warning restore 1591
}
