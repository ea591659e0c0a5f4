/*
 * Draws and fills rectangles with rounded corners, and circles, on a System.Drawing Graphics,
 * building every curve from integer points on quarter circles. The fill methods first paint a
 * gradient into a strip bitmap and wrap it in a TextureBrush. The strip is 1 pixel wide for
 * top-to-bottom and 1 pixel high for left-to-right, so the brush repeats it across the shape.
 * FillRoundRectangle and FillCircle fill a straight-edged body, then pass each rounded corner to a
 * DrawQuarter helper that fills a pie slice and strokes its arc. The polygon variants instead
 * trace the arcs into one polygon with the Add*Corner helpers. Each call creates and disposes its
 * own bitmap, graphics and brush, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreRex.Common.Drawing
{
    internal static class DrawingHelperWinCE
    {
        #region RoundRectangle methods

        /// <summary>
        /// Bit flags naming which corners are rounded, combined with | and tested with &amp;. The
        /// Left, Right, Top and Bottom members are two-bit combinations; for example
        /// RoundRectCornersTop is 0x3. None leaves every corner square.
        /// </summary>
        internal enum RoundRectCorners
        {
            None = 0x00000,
            RoundTopLeft = 0x00001,
            RoundTopRight = 0x00002,

            RoundBottomLeft = 0x00004,
            RoundBottomRight = 0x00008,

            RoundRectCornersLeft = RoundTopLeft | RoundBottomLeft,
            RoundRectCornersRight = RoundTopRight | RoundBottomRight,
            RoundRectCornersTop = RoundTopLeft | RoundTopRight,
            RoundRectCornersBottom = RoundBottomLeft | RoundBottomRight
        }

        /// <summary>
        /// Outlines rc with all four corners rounded by passing the combined flags to the overload
        /// below.
        /// </summary>
        internal static void DrawRoundRectangle(Graphics gx, Rectangle rc, int aRadius, Color aBorderColor, float aPenWidth)
        {
            RoundRectCorners cRount = RoundRectCorners.RoundTopLeft |
                                      RoundRectCorners.RoundTopRight |
                                      RoundRectCorners.RoundBottomRight |
                                      RoundRectCorners.RoundBottomLeft; ;
            DrawRoundRectangle(gx, rc, aRadius, cRount, aBorderColor, aPenWidth);
        }

        /// <summary>
        /// Walks the corners clockwise from the top-left. For each corner it appends either that
        /// corner's arc points from an Add*Corner helper or the bare corner point, then draws the
        /// closed polygon, which supplies the straight edges between consecutive corners. aRadius
        /// is used as given; nothing here limits it to half the width or height.
        /// </summary>
        internal static void DrawRoundRectangle(Graphics gx, Rectangle rc, int aRadius, RoundRectCorners aCorners, Color aBorderColor, float aPenWidth)
        {
            List<Point> lstPoints = new List<Point>();

            //-------------------------------------------------------------------
            // Top left corner
            //-------------------------------------------------------------------

            if ((aCorners & RoundRectCorners.RoundTopLeft) == RoundRectCorners.RoundTopLeft)
            {
                // Arc from (rc.X, rc.Y + aRadius) up to (rc.X + aRadius, rc.Y), aRadius + 1 points
                // in all.
                List<Point> lstTop = AddTopLeftCorner(new Point(rc.X, rc.Y), aRadius);
                lstPoints.AddRange(lstTop);
            }
            else
                lstPoints.Add(new Point(rc.X, rc.Y));

            //-------------------------------------------------------------------
            //  Top right corner
            //-------------------------------------------------------------------

            if ((aCorners & RoundRectCorners.RoundTopRight) == RoundRectCorners.RoundTopRight)
            {
                // The offset is the left end of the top-right arc. The helper runs from there
                // along the top to (right edge, rc.Y + aRadius).
                List<Point> lstTop = AddTopRightCorner(new Point(rc.X + rc.Width - aRadius, rc.Y), aRadius);
                lstPoints.AddRange(lstTop);
            }
            else
                lstPoints.Add(new Point(rc.X + rc.Width, rc.Y));

            //-------------------------------------------------------------------
            // Bottom right corner
            //-------------------------------------------------------------------

            if ((aCorners & RoundRectCorners.RoundBottomRight) == RoundRectCorners.RoundBottomRight)
            {
                // The offset is this arc's centre. Points run from the right edge at rc.Y +
                // rc.Height - aRadius down to the bottom edge at rc.X + rc.Width - aRadius.
                List<Point> lstBottom = AddBottomRightCorner(new Point(rc.X + rc.Width - aRadius, rc.Y + rc.Height - aRadius), aRadius);
                lstPoints.AddRange(lstBottom);
            }
            else
                lstPoints.Add(new Point(rc.X + rc.Width, rc.Y + rc.Height));

            //-------------------------------------------------------------------
            // Bottom left corner
            //-------------------------------------------------------------------

            if ((aCorners & RoundRectCorners.RoundBottomLeft) == RoundRectCorners.RoundBottomLeft)
            {
                // Points run along the bottom from rc.X + aRadius back to (rc.X, rc.Y + rc.Height
                // - aRadius).
                List<Point> lstLeft = AddBottomLeftCorner(new Point(rc.X, rc.Y + rc.Height - aRadius), aRadius);
                lstPoints.AddRange(lstLeft);
            }
            else
                lstPoints.Add(new Point(rc.X, rc.Y + rc.Height));

            Point[] points = lstPoints.ToArray();
            using (Pen pen = new Pen(aBorderColor, aPenWidth))
            {
                // DrawPolygon closes the shape, joining the last bottom-left point to the first
                // top-left point to form the left edge.
                gx.DrawPolygon(pen, points);
            }
        }

        /// <summary>
        /// All corners rounded and the gradient running top to bottom.
        /// </summary>
        internal static void FillRoundRectangle(Graphics gx, Rectangle rc, int aRadius, InkColor aGradientTemplate, 
            Color aBorderColor, float aPenWidth)
        {
            RoundRectCorners cRount = RoundRectCorners.RoundTopLeft | 
                                      RoundRectCorners.RoundTopRight | 
                                      RoundRectCorners.RoundBottomRight | 
                                      RoundRectCorners.RoundBottomLeft;

            GradientFillDirection cDirection = GradientFillDirection.TopToBottom;
            FillRoundRectangle(gx, rc, aRadius, cRount, aGradientTemplate, aBorderColor, aPenWidth, cDirection);
        }

        /// <summary>
        /// All corners rounded, with the gradient direction chosen by the caller.
        /// </summary>
        internal static void FillRoundRectangle(Graphics gx, Rectangle rc, int aRadius, InkColor aGradientTemplate, 
            Color aBorderColor, float aPenWidth, GradientFillDirection aFillDirection)
        {
            RoundRectCorners cRount = RoundRectCorners.RoundTopLeft |
                                      RoundRectCorners.RoundTopRight |
                                      RoundRectCorners.RoundBottomRight |
                                      RoundRectCorners.RoundBottomLeft;

            FillRoundRectangle(gx, rc, aRadius, cRount, aGradientTemplate, aBorderColor, aPenWidth, aFillDirection);
        }

        /// <summary>
        /// Paints the gradient strip, fills a cross-shaped polygon covering rc minus the rounded
        /// corner squares, then fills and strokes each rounded corner through DrawQuarter*. Last,
        /// it strokes the straight edges as separate lines. The corner squares are vRadius on a
        /// side, so the polygon and the pie slices meet along shared edges.
        /// </summary>
        internal static void FillRoundRectangle(Graphics gx, Rectangle rc, int aRadius, RoundRectCorners aCorners,
            InkColor aGradientTemplate, Color aBorderColor, float aPenWidth, GradientFillDirection aFillDirection)
        {
            // TopToBottom gives a 1 × rc.Height strip and LeftToRight a rc.Width × 1 strip. Any
            // other direction value gets a full rc.Width × rc.Height bitmap. A zero width or
            // height makes the Bitmap constructor throw.
            int cBmpWidth = (aFillDirection == GradientFillDirection.TopToBottom) ? 1 : rc.Width;
            int cBmpHeight = (aFillDirection == GradientFillDirection.LeftToRight) ? 1 : rc.Height;

            int vDiameter = 2 * aRadius;
            int vRadius = aRadius;

            // Each test sets vRadius on its own, so when both hold, the width test is applied
            // last. Example: rc 100×20 with aRadius 15 gives 30 > 20, so vRadius becomes 10; 30 >
            // 100 is false, so 10 stays.
            if (vDiameter > rc.Height)
                vRadius = rc.Height / 2;
            if (vDiameter > rc.Width)
                vRadius = rc.Width / 2;

            Bitmap bmp = new Bitmap(cBmpWidth, cBmpHeight);
            Graphics gr = Graphics.FromImage(bmp);

            bool transparentBody = false;

            // Only LeftToRight maps to LeftToRight; every other value maps to TopToBottom.
            GradientFill.FillDirection cDir;

            if (aFillDirection == GradientFillDirection.LeftToRight)
                cDir = GradientFill.FillDirection.LeftToRight;
            else
                cDir = GradientFill.FillDirection.TopToBottom;

            // Two-color mode applies when Color2 or Color3 is Empty. It needs Color1 and Color4
            // set and not Transparent; otherwise the body is left unfilled and only borders are
            // drawn. With both Color2 and Color3 set, the four-color fill is used.
            if ((aGradientTemplate.Color2 == Color.Empty || aGradientTemplate.Color3 == Color.Empty))
            {
                if ((aGradientTemplate.Color1 != Color.Empty && aGradientTemplate.Color1 != Color.Transparent) &&
                (aGradientTemplate.Color4 != Color.Empty && aGradientTemplate.Color4 != Color.Transparent))
                    DrawBackgroundGradient(gr, rc, aGradientTemplate, cDir);
                else
                    transparentBody = true;
            }
            else
                DrawBackgroundVista(gr, rc, aGradientTemplate, cDir);

            TextureBrush tBrush = new TextureBrush(bmp); 
	
	        //-------------------------------------------------------------------
	        List<Point> listPoints = new List<Point>();
		    // Top left corner

            Point corner = new Point();

		    // A rounded corner contributes three points: one on the left edge, the inner corner of
		    // the corner square, and one on the top edge. This notch leaves a vRadius square for
		    // DrawQuarterTL. Example: rc (0,0,100,40) with vRadius 10 gives (0,10), (10,10),
		    // (10,0).
		    if( (aCorners & RoundRectCorners.RoundTopLeft) == RoundRectCorners.RoundTopLeft)
		    {
			    corner.X = rc.X;
			    corner.Y = rc.Y + vRadius;
			    listPoints.Add(corner);

			    corner.X = rc.X + vRadius;
			    corner.Y = rc.Y + vRadius;
			    listPoints.Add(corner);

			    corner.X = rc.X + vRadius;
			    corner.Y = rc.Y;
			    listPoints.Add(corner);
		    }
		    else
			    listPoints.Add(new Point(rc.X, rc.Y));

	        //-------------------------------------------------------------------
		    //  Top right corner

		    if( (aCorners & RoundRectCorners.RoundTopRight) == RoundRectCorners.RoundTopRight)
		    {
			    // Same notch mirrored: top edge, inner corner, then the right edge at rc.Y +
			    // vRadius.
			    corner.X = rc.X + rc.Width  - vRadius;
			    corner.Y = rc.Y;
			    listPoints.Add(corner);

			    corner.X = rc.X + rc.Width  - vRadius;
			    corner.Y = rc.Y + vRadius;
			    listPoints.Add(corner);

			    corner.X = rc.X + rc.Width;
			    corner.Y = rc.Y + vRadius;
			    listPoints.Add(corner);
		    }
		    else
			    listPoints.Add( new Point(rc.X + rc.Width, rc.Y) );

	        //-------------------------------------------------------------------
		    // Bottom right corner

		    if( (aCorners & RoundRectCorners.RoundBottomRight) == RoundRectCorners.RoundBottomRight)
		    {
			    // Notch at the bottom-right: right edge, inner corner, bottom edge, continuing the
			    // clockwise order.
			    corner.X = rc.X + rc.Width;
			    corner.Y = rc.Y + rc.Height - vRadius;
			    listPoints.Add(corner);

			    corner.X = rc.X + rc.Width - vRadius;
			    corner.Y = rc.Y + rc.Height - vRadius;
			    listPoints.Add(corner);

			    corner.X = rc.X + rc.Width - vRadius;
			    corner.Y = rc.Y + rc.Height;
			    listPoints.Add(corner);
		    }
		    else
			    listPoints.Add(new Point(rc.X + rc.Width, rc.Y + rc.Height));

	        //-------------------------------------------------------------------
		    // Bottom left corner

		    if( (aCorners & RoundRectCorners.RoundBottomLeft) == RoundRectCorners.RoundBottomLeft)
		    {
			    // Bottom-left notch ends on the left edge at rc.Y + rc.Height - vRadius.
			    // FillPolygon closes the shape back to the first top-left point.
			    corner.X = rc.X + vRadius;
			    corner.Y = rc.Y + rc.Height;
			    listPoints.Add(corner);

			    corner.X = rc.X + vRadius;
			    corner.Y = rc.Y + rc.Height - vRadius;
			    listPoints.Add(corner);

			    corner.X = rc.X;
			    corner.Y = rc.Y + rc.Height - vRadius;
			    listPoints.Add(corner);
		    }
		    else
			    listPoints.Add(new Point(rc.X, rc.Y + rc.Height));

		    //-------------------------------------------------------------------
		    Point[] points = listPoints.ToArray();

            // With a transparent body only this fill is skipped; corners and borders below are
            // still stroked.
            if (!transparentBody)
                gx.FillPolygon(tBrush, points);

		    //-------------------------------------------------------------------

            if ((aCorners & RoundRectCorners.RoundTopLeft) == RoundRectCorners.RoundTopLeft)
            {
                // The corner square sits at rc's top-left. DrawQuarterTL fills a pie slice centred
                // on that square's bottom-right point and strokes its arc in aBorderColor.
                DrawQuarterTL(gx, new Rectangle(rc.X, rc.Y, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            }

		    if( (aCorners & RoundRectCorners.RoundTopRight) == RoundRectCorners.RoundTopRight)
            {
			    DrawQuarterTR(gx, new Rectangle(rc.X + rc.Width - vRadius, rc.Y, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            }
		    if( (aCorners & RoundRectCorners.RoundBottomRight) == RoundRectCorners.RoundBottomRight)
            {
                DrawQuarterBR(gx, new Rectangle(rc.X + rc.Width - vRadius, rc.Y + rc.Height - vRadius, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            }
		    if( (aCorners & RoundRectCorners.RoundBottomLeft) == RoundRectCorners.RoundBottomLeft)
            {
                DrawQuarterBL(gx, new Rectangle(rc.X, rc.Y + rc.Height - vRadius, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            }
            // The straight edges are drawn only when the border color is neither Transparent nor
            // Empty. The DrawQuarter* calls above test only for Transparent.
            if (Color.Transparent != aBorderColor && Color.Empty != aBorderColor)
            using (Pen pen = new Pen(aBorderColor, aPenWidth))
            {
                // Top round corner
                listPoints.Clear();

                // listPoints is reused as endpoint pairs: 0–1 top edge, 2–3 right edge, 4–5 bottom
                // edge, 6–7 left edge. The top-left corner adds one point here and one at the end.
                // Each other square corner adds its point twice, so the pairs stay aligned at
                // eight points.
                if ((aCorners & RoundRectCorners.RoundTopLeft) == RoundRectCorners.RoundTopLeft)            
                {
                    corner.X = rc.X + vRadius;
                    corner.Y = rc.Y;
                    listPoints.Add(corner);
                }
                else
                    listPoints.Add(new Point( rc.X, rc.Y ));


                if ((aCorners & RoundRectCorners.RoundTopRight) == RoundRectCorners.RoundTopRight)
                {
                    // Ends the top edge where the top-right arc starts, and starts the right edge
                    // where that arc ends.
                    corner.X = rc.X + rc.Width - vRadius;
                    corner.Y = rc.Y;
                    listPoints.Add(corner);

                    corner.X = rc.X + rc.Width;
                    corner.Y = rc.Y + vRadius;
                    listPoints.Add(corner);
                }
                else
                {
                    // The duplicate point lets the top edge end, and the right edge begin, at the
                    // square corner.
                    listPoints.Add(new Point(rc.X + rc.Width , rc.Y ));
                    listPoints.Add(new Point(rc.X + rc.Width , rc.Y ));
                }

                if ((aCorners & RoundRectCorners.RoundBottomRight) == RoundRectCorners.RoundBottomRight)
                {
                    corner.X = rc.X + rc.Width;
                    corner.Y = rc.Y + rc.Height - vRadius;
                    listPoints.Add(corner);

                    corner.X = rc.X + rc.Width - vRadius;
                    corner.Y = rc.Y + rc.Height;
                    listPoints.Add(corner);
                }
                else
                {
                    listPoints.Add(new Point(rc.X + rc.Width, rc.Y + rc.Height));
                    listPoints.Add(new Point(rc.X + rc.Width, rc.Y + rc.Height));
                }

                if ((aCorners & RoundRectCorners.RoundBottomLeft) == RoundRectCorners.RoundBottomLeft)
                {
                    corner.X = rc.X + vRadius;
                    corner.Y = rc.Y + rc.Height;
                    listPoints.Add(corner);

                    corner.X = rc.X;
                    corner.Y = rc.Y + rc.Height - vRadius;
                    listPoints.Add(corner);
                }
                else
                {
                    listPoints.Add(new Point(rc.X, rc.Y + rc.Height));
                    listPoints.Add(new Point(rc.X, rc.Y + rc.Height));
                }
                // Closing point of the left edge, which runs upward from the bottom-left.
                if ((aCorners & RoundRectCorners.RoundTopLeft) == RoundRectCorners.RoundTopLeft)
                {
                    corner.X = rc.X;
                    corner.Y = rc.Y + vRadius;
                    listPoints.Add(corner);
                }
                else
                    listPoints.Add(new Point(rc.X, rc.Y));
                //-------------------------------------------------------------------
                for (int i = 0; i < listPoints.Count / 2; i++)
                {
                    // Count / 2 is four pairs. Example: rc (0,0,100,40) with vRadius 10 and all
                    // corners rounded draws (10,0)-(90,0), (100,10)-(100,30), (90,40)-(10,40) and
                    // (0,30)-(0,10).
                    Point vPoint1 = listPoints[i * 2];
                    Point vPoint2 = listPoints[(i * 2) + 1];
                    gx.DrawLine(pen, vPoint1.X, vPoint1.Y, vPoint2.X, vPoint2.Y);
                }
            }
		    //-------------------------------------------------------------------

		    tBrush.Dispose();
		    tBrush = null;
            // The brush is disposed before the bitmap it was built from.
            gr.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Polygon variant. It takes GradientFill.FillDirection directly and uses aRadius without
        /// limiting it. It traces the arcs into one polygon, fills it and outlines it with the same
        /// points. The two-color check here tests only for Empty, and the border is drawn unless it
        /// is Transparent.
        /// </summary>
        internal static void FillRoundRectangleAsPolygon(Graphics gx, Rectangle rc, int aRadius, RoundRectCorners aCorners,
            InkColor aGradientTemplate, Color aBorderColor, float aPenWidth, GradientFill.FillDirection aFillDirection)
        {
            // Strip sizing matches FillRoundRectangle: 1 pixel wide for TopToBottom, 1 pixel high
            // for LeftToRight.
            int cBmpWidth = (aFillDirection == GradientFill.FillDirection.TopToBottom) ? 1 : rc.Width;
            int cBmpHeight = (aFillDirection == GradientFill.FillDirection.LeftToRight) ? 1 : rc.Height;

            Bitmap bmp = new Bitmap(cBmpWidth, cBmpHeight);
            Graphics gr = Graphics.FromImage(bmp);

            bool transparentBody = false;

            if ((aGradientTemplate.Color2 == Color.Empty || aGradientTemplate.Color3 == Color.Empty))
            {
                if ((aGradientTemplate.Color1 != Color.Empty) && (aGradientTemplate.Color4 != Color.Empty))
                    DrawBackgroundGradient(gr, rc, aGradientTemplate, aFillDirection);
                else
                    transparentBody = true;
            }
            else
                DrawBackgroundVista(gr, rc, aGradientTemplate, aFillDirection);

            TextureBrush tBrush = new TextureBrush(bmp);

            //-------------------------------------------------------------------
            List<Point> listPoints = new List<Point>();
            // Top left corner

            if ((aCorners & RoundRectCorners.RoundTopLeft) == RoundRectCorners.RoundTopLeft)
            {
                List<Point> lstTop = AddTopLeftCorner(new Point(rc.X, rc.Y), aRadius);
                listPoints.AddRange(lstTop);
            }
            else
                listPoints.Add(new Point(rc.X, rc.Y));

            //-------------------------------------------------------------------
            //  Top right corner

            if ((aCorners & RoundRectCorners.RoundTopRight) == RoundRectCorners.RoundTopRight)
            {
                List<Point> lstTop = AddTopRightCorner(new Point(rc.X + rc.Width - aRadius, rc.Y), aRadius);
                listPoints.AddRange(lstTop);
            }
            else
                listPoints.Add(new Point(rc.X + rc.Width, rc.Y));

            //-------------------------------------------------------------------
            // Bottom right corner

            if ((aCorners & RoundRectCorners.RoundBottomRight) == RoundRectCorners.RoundBottomRight)
            {
                List<Point> lstBottom = AddBottomRightCorner(new Point(rc.X + rc.Width - aRadius, rc.Y + rc.Height - aRadius), aRadius);
                listPoints.AddRange(lstBottom);
            }
            else
                listPoints.Add(new Point(rc.X + rc.Width, rc.Y + rc.Height));

            //-------------------------------------------------------------------
            // Bottom left corner

            if ((aCorners & RoundRectCorners.RoundBottomLeft) == RoundRectCorners.RoundBottomLeft)
            {
                List<Point> lstLeft = AddBottomLeftCorner(new Point(rc.X, rc.Y + rc.Height - aRadius), aRadius);
                listPoints.AddRange(lstLeft);
            }
            else
                listPoints.Add(new Point(rc.X, rc.Y + rc.Height));

            //-------------------------------------------------------------------
            Point[] points = listPoints.ToArray();

            // With a transparent body only the outline below is drawn.
            if (!transparentBody)
                gx.FillPolygon(tBrush, points);

            //-------------------------------------------------------------------
            if (Color.Transparent != aBorderColor)
            using (Pen pen = new Pen(aBorderColor, aPenWidth))
            {
                // The outline reuses the fill's point array, so it follows the filled edge
                // exactly.
                gx.DrawPolygon(pen, points);
            }
            //-------------------------------------------------------------------

            tBrush.Dispose();
            tBrush = null;
            gr.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Fills two consecutive periods of the Color1-to-Color4 gradient into the strip, the first
        /// shifted up (or left) by one full size. This rotates the strip by rc.Y % rc.Height so
        /// tiles starting at the surface origin begin the gradient at rc.Y. Example: TopToBottom,
        /// rc.Y 30, height 20 gives offset 10. The fills cover rows -10..9 and 10..29, so target
        /// row 30 reads strip row 10, the gradient's start. A zero size throws on the modulo.
        /// </summary>
        private static void DrawBackgroundGradient(Graphics gr, Rectangle rc, InkColor aGradientTemplate, 
                                                   GradientFill.FillDirection aFillDirection)
        {
            Rectangle bkground;

            if (aFillDirection == GradientFill.FillDirection.TopToBottom)
            {
                int vOffset = rc.Y % rc.Height;
                bkground = new Rectangle(0, -rc.Height + vOffset, rc.Width, rc.Height);
            }
            else
            {
                int vOffset = rc.X % rc.Width;
                bkground = new Rectangle(-rc.Width + vOffset, 0, rc.Width, rc.Height);
            }
            GradientFill.Fill(gr, bkground, aGradientTemplate.Color1, aGradientTemplate.Color4, aFillDirection);

            // Moves one full period along the fill direction, so the second copy starts where the
            // first ended.
            if (aFillDirection == GradientFill.FillDirection.TopToBottom)
                bkground.Offset(0, rc.Height);
            else
                bkground.Offset(rc.Width, 0);

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color1, aGradientTemplate.Color4, aFillDirection);
        }

        /// <summary>
        /// TopToBottom takes the vertical path; every other value takes the horizontal one.
        /// </summary>
        private static void DrawBackgroundVista(Graphics gr, Rectangle rc, InkColor aGradientTemplate,
                                                   GradientFill.FillDirection aFillDirection)
        {
            if (aFillDirection == GradientFill.FillDirection.TopToBottom)
                DrawBackgroundVistaTopToBottom(gr, rc, aGradientTemplate, aFillDirection);
            else
                DrawBackgroundVistaLeftToRight(gr, rc, aGradientTemplate, aFillDirection);
        }

        /// <summary>
        /// Four-color horizontal fill. Each period is split into Color1→Color2 over the first half
        /// and Color3→Color4 over the rest. Two periods are drawn starting one width left of
        /// xFirst, as in DrawBackgroundGradient. Example: width 21 gives halves of 10 and 11.
        /// </summary>
        private static void DrawBackgroundVistaLeftToRight(Graphics gr, Rectangle rc, InkColor aGradientTemplate,
                                                   GradientFill.FillDirection aFillDirection)
        {
            int xFirst = rc.X % rc.Width;
            int firstWidth = rc.Width / 2;
            int secondWidth = rc.Width - firstWidth;

            Rectangle bkground = new Rectangle(-rc.Width + xFirst, 0, firstWidth, rc.Height);

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color1, aGradientTemplate.Color2, aFillDirection);

            // Each rectangle starts where the previous one ended and takes that segment's width.
            bkground.Offset(firstWidth, 0);
            bkground.Width = secondWidth;

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color3, aGradientTemplate.Color4, aFillDirection);

            bkground.Offset(secondWidth, 0);
            bkground.Width = firstWidth;

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color1, aGradientTemplate.Color2, aFillDirection);

            bkground.Offset(firstWidth, 0);
            bkground.Width = secondWidth;

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color3, aGradientTemplate.Color4, aFillDirection);
        }

        /// <summary>
        /// Vertical counterpart. Example: rc.Y 0, height 21 gives an offset of 0 and fills rows
        /// -21..-12, -11..-1, 0..9 and 10..20. The strip's rows 0..9 hold Color1→Color2 and rows
        /// 10..20 hold Color3→Color4.
        /// </summary>
        private static void DrawBackgroundVistaTopToBottom(Graphics gr, Rectangle rc, InkColor aGradientTemplate,
                                                   GradientFill.FillDirection aFillDirection)
        {
            int vOffset = rc.Y % rc.Height;
            int firstHeight = rc.Height / 2;
            int secondHeight = rc.Height - firstHeight;

            Rectangle bkground = new Rectangle(0, -rc.Height + vOffset, rc.Width, firstHeight);
            
            GradientFill.Fill(gr, bkground, aGradientTemplate.Color1, aGradientTemplate.Color2, aFillDirection);

            bkground.Offset(0, firstHeight);
            bkground.Height = secondHeight;

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color3, aGradientTemplate.Color4, aFillDirection);

            bkground.Offset(0, secondHeight);
            bkground.Height = firstHeight;

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color1, aGradientTemplate.Color2, aFillDirection);

            bkground.Offset(0, firstHeight);
            bkground.Height = secondHeight;

            GradientFill.Fill(gr, bkground, aGradientTemplate.Color3, aGradientTemplate.Color4, aFillDirection);
        }

        /// <summary>
        /// Arc centred at (offset.X, offset.Y + aRadius), running from the top point right and down
        /// to the right edge. Each integer x step gives one point, so aRadius + 1 points in all.
        /// Example aRadius 3, relative to offset: (0,0), (1,0), (2,1), (3,3). A radius of 0 gives
        /// one point at the offset; a negative one gives an empty list.
        /// </summary>
        private static List<Point> AddTopRightCorner(Point anOffset, int aRadius)
        {
            List<Point> listPoints = new List<Point>();

            Point pt = new Point();
            for (int i = 0; i <= aRadius; i++)
            {
                int c = (int)Math.Round(Math.Sqrt(aRadius * aRadius - (i * i)), 0);
                pt.X = i + anOffset.X;
                pt.Y = aRadius - c + anOffset.Y;
                listPoints.Add(pt);
            }
            return listPoints;
        }

        /// <summary>
        /// Mirrors the top-right helper through b = aRadius - i, so points run from (offset.X,
        /// offset.Y + r) to (offset.X + r, offset.Y). Example r 3: (0,3), (1,1), (2,0), (3,0).
        /// </summary>
        private static List<Point> AddTopLeftCorner(Point anOffset, int aRadius)
        {
            List<Point> listPoints = new List<Point>();

            Point pt = new Point();
            for (int i = 0; i <= aRadius; i++)
            {
                int b = (aRadius - i);
                int c = (int)Math.Round(Math.Sqrt(aRadius * aRadius - (b * b)), 0);
                pt.X = i + anOffset.X;
                pt.Y = aRadius - c + anOffset.Y;
                listPoints.Add(pt);
            }
            return listPoints;
        }

        /// <summary>
        /// The offset is the centre, and i descends so the points run clockwise from the right edge
        /// to the bottom. Example r 3: (3,0), (2,2), (1,3), (0,3).
        /// </summary>
        private static List<Point> AddBottomRightCorner(Point anOffset, int aRadius)
        {
            List<Point> listPoints = new List<Point>();
            Point pt = new Point();
            for (int i = aRadius; i >= 0; i--)
            {
                int c = (int)Math.Round(Math.Sqrt(aRadius * aRadius - (i * i)), 0);
                pt.X = i + anOffset.X;
                pt.Y = c + anOffset.Y;
                listPoints.Add(pt);
            }
            return listPoints;
        }

        /// <summary>
        /// Centre at (offset.X + r, offset.Y); points run from the bottom (offset.X + r, offset.Y +
        /// r) to the left end (offset.X, offset.Y). Example r 3: (3,3), (2,3), (1,2), (0,0).
        /// </summary>
        private static List<Point> AddBottomLeftCorner(Point anOffset, int aRadius)
        {
            List<Point> listPoints = new List<Point>();
            Point pt = new Point();
            for (int i = aRadius; i >= 0; i--)
            {
                int b = (aRadius - i);
                int c = (int)Math.Round(Math.Sqrt(aRadius * aRadius - (b * b)), 0);
                pt.X = i + anOffset.X;
                pt.Y = c + anOffset.Y;
                listPoints.Add(pt);
            }
            return listPoints;
        }

        #endregion

        /// <summary>
        /// Takes the radius as half the smaller side and places four quarters in a 2r square at
        /// rc's top-left. The gradient still spans rc's full width or height, so on a non-square rc
        /// the circle covers only part of it. Example: rc 30×20 gives r 10 and a circle from rc.X
        /// to rc.X + 20. The arcs alone form the outline.
        /// </summary>
        internal static void FillCircle(Graphics gx, Rectangle rc, InkColor aGradientTemplate,
                                        Color aBorderColor, float aPenWidth, GradientFillDirection aFillDirection)
        {
            int cBmpWidth = (aFillDirection == GradientFillDirection.TopToBottom) ? 1 : rc.Width;
            int cBmpHeight = (aFillDirection == GradientFillDirection.LeftToRight) ? 1 : rc.Height;

            Bitmap bmp = new Bitmap(cBmpWidth, cBmpHeight);
            Graphics gr = Graphics.FromImage(bmp);

            bool transparentBody = false;

            GradientFill.FillDirection cDir;

            if (aFillDirection == GradientFillDirection.LeftToRight)
                cDir = GradientFill.FillDirection.LeftToRight;
            else
                cDir = GradientFill.FillDirection.TopToBottom;

            // Same mode choice as FillRoundRectangle, except Color1 and Color4 are tested only
            // against Empty.
            if ((aGradientTemplate.Color2 == Color.Empty || aGradientTemplate.Color3 == Color.Empty))
            {
                if ((aGradientTemplate.Color1 != Color.Empty) && (aGradientTemplate.Color4 != Color.Empty))
                    DrawBackgroundGradient(gr, rc, aGradientTemplate, cDir);
                else
                    transparentBody = true;
            }
            else
                DrawBackgroundVista(gr, rc, aGradientTemplate, cDir);

            TextureBrush tBrush = new TextureBrush(bmp);

            int vRadius;

            if (rc.Height <= rc.Width)
                vRadius = rc.Height / 2;
            else
                vRadius = rc.Width / 2;


            // The four squares tile the 2r square, and every pie slice is centred on (rc.X + r,
            // rc.Y + r).
            DrawQuarterTL(gx, new Rectangle(rc.X, rc.Y, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            DrawQuarterTR(gx, new Rectangle(rc.X + vRadius, rc.Y, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            DrawQuarterBR(gx, new Rectangle(rc.X + vRadius, rc.Y + vRadius, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);
            DrawQuarterBL(gx, new Rectangle(rc.X, rc.Y + vRadius, vRadius, vRadius), tBrush, aBorderColor, aPenWidth, transparentBody);

            tBrush.Dispose();
            tBrush = null;
            gr.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Uses the smaller side of rc as the radius. Arc points run from (rc.X, rc.Y + r) to (rc.X
        /// + r, rc.Y), then the centre at the square's bottom-right is appended so FillPolygon
        /// fills a pie slice.
        /// </summary>
        private static void DrawQuarterTL(Graphics gr, Rectangle rc, TextureBrush tBrush, Color aColor, float aPenWidth, bool aTransparentBody)
        {
            List<Point> listPoints = new List<Point>();
            int radius;

            if (rc.Height <= rc.Width)
                radius = rc.Height;
            else
                radius = rc.Width;

            Point point = new Point();
            for (int i = -radius; i <= 0; i++)
            {
                point.X = rc.X + i + radius;
                int h = (int)Math.Round(Math.Sqrt(radius * radius - i * i));
                point.Y = rc.Y + radius - h;
                listPoints.Add(point);
            }
            point.X = rc.X + radius;
            point.Y = rc.Y + radius;
            listPoints.Add(point);

            Point[] points = listPoints.ToArray();

            if (!aTransparentBody)
                gr.FillPolygon(tBrush, points);
            // Drops the centre so the stroke draws only the arc, not the two radii.
            listPoints.RemoveAt(listPoints.Count - 1);
            points = listPoints.ToArray();
            if (Color.Transparent != aColor)
            using (Pen pen = new Pen(aColor, aPenWidth))
            {
                gr.DrawLines(pen, points);
            }
        }

        /// <summary>
        /// Arc from the right edge (rc.X + r, rc.Y + r) up to (rc.X, rc.Y), with the centre at the
        /// square's bottom-left.
        /// </summary>
        private static void DrawQuarterTR(Graphics gr, Rectangle rc, TextureBrush tb, Color aColor, float aPenWidth, bool aTransparentBody)
        {
            List<Point> listPoints = new List<Point>();
            int radius;

            if (rc.Height <= rc.Width)
                radius = rc.Height;
            else
                radius = rc.Width;

            Point point = new Point();
            for (int i = radius; i >= 0; i--)
            {
                point.X = rc.X + i;
                int h = (int)Math.Round(Math.Sqrt(radius * radius - i * i));
                point.Y = rc.Y + radius - h;
                listPoints.Add(point);
            }

            point.X = rc.X;
            point.Y = rc.Y + radius;
            listPoints.Add(point);

            Point[] points = listPoints.ToArray();

            if (!aTransparentBody)
                gr.FillPolygon(tb, points);
            listPoints.RemoveAt(listPoints.Count - 1);
            points = listPoints.ToArray();
            // Moves the stroke's last point, the top end of the arc, one pixel left to rc.X - 1.
            // This changes only the copy used for the outline, not the filled slice.
            points[points.Length -1].X -= 1;

            if (Color.Transparent != aColor)
            using (Pen pen = new Pen(aColor, aPenWidth))
            {
                gr.DrawLines(pen, points);
            }
        }

        /// <summary>
        /// Arc from (rc.X + r, rc.Y) down to (rc.X, rc.Y + r), with the centre at the square's
        /// top-left.
        /// </summary>
        private static void DrawQuarterBR(Graphics gr, Rectangle rc, TextureBrush tb, Color aColor, float aPenWidth, bool aTransparentBody)
        {
            List<Point> listPoints = new List<Point>();
            int radius;

            if (rc.Height <= rc.Width)
                radius = rc.Height;
            else
                radius = rc.Width;

            Point point = new Point();
            for (int i = -radius; i <= 0; i++)
            {
                point.X = rc.X - i;
                int h = (int)Math.Round(Math.Sqrt(radius * radius - i * i));
                point.Y = rc.Y + h;
                listPoints.Add(point);
            }
            point.X = rc.X;
            point.Y = rc.Y;
            listPoints.Add(point);

            Point[] points = listPoints.ToArray();

            if (!aTransparentBody)
                gr.FillPolygon(tb, points);
            listPoints.RemoveAt(listPoints.Count - 1);
            points = listPoints.ToArray();
            if (Color.Transparent != aColor)
            using (Pen pen = new Pen(aColor, aPenWidth))
            {
                gr.DrawLines(pen, points);
            }
        }

        /// <summary>
        /// Arc from (rc.X, rc.Y) down to (rc.X + r, rc.Y + r), with the centre at the square's
        /// top-right.
        /// </summary>
        private static void DrawQuarterBL(Graphics gr, Rectangle rc, TextureBrush tb, Color aColor, float aPenWidth, bool aTransparentBody)
        {
            List<Point> listPoints = new List<Point>();
            int radius;

            if (rc.Height <= rc.Width)
                radius = rc.Height;
            else
                radius = rc.Width;

            Point point = new Point();
            for (int i = -radius; i <= 0; i++)
            {
                point.X = rc.X + i + radius;
                int h = (int)Math.Round(Math.Sqrt(radius * radius - i * i));
                point.Y = rc.Y + h;
                listPoints.Add(point);
            }
            point.X = rc.X + radius;
            point.Y = rc.Y;
            listPoints.Add(point);

            Point[] points = listPoints.ToArray();
            if (!aTransparentBody)
                gr.FillPolygon(tb, points);
            listPoints.RemoveAt(listPoints.Count - 1);
            points = listPoints.ToArray();
            if (Color.Transparent != aColor)
            using (Pen pen = new Pen(aColor, aPenWidth))
            {
                gr.DrawLines(pen, points);
            }
        }

    }


}
