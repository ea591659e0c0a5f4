/*
 * Draws the toolbar's cursor as a rounded rectangle and each tool's image and text, placing each
 * inside bounds shrunk by that element's margins. A Render holds a resolution scale. That scale
 * multiplies the cursor radius and border width, and it also multiplies image sizes when auto
 * scaling is on. The VGA constructor forces a 2x2 scale and sets the Margins type's scale factor.
 * Images must be assigned before DrawTool can show a picture, because DrawImage returns silently
 * when the collection is null or the index is out of range.
 */
using System;
using System.Drawing;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using EvreRex.Common;

namespace EvreRex.ToolBar
{
	/// <summary>
	/// Drawing stuff.
	/// </summary>
	internal class Render
	{
		private PngImageCollection m_images;
		/// <summary>
		/// Multiplier from logical to drawn pixels: 1x1 from the default constructor, 2x2 for VGA,
		/// otherwise the caller's value.
		/// </summary>
		private SizeF resolution;
		/// <summary>
		/// When false, images are drawn at their stored pixel size whatever the resolution.
		/// </summary>
		internal bool m_AutoScaleImages = true;
		//image scale setting
		internal bool m_FormFactorIsVGA = true;		
		// Form has setting form factor in VGA
		
		/// <summary>
		/// ctor
		/// </summary>
		public Render()
		{
			resolution = new SizeF(1, 1);
		}

		/// <summary>
		/// When aFormFactorIsVGA is true, aResolution is ignored.
		/// </summary>
		public Render(SizeF aResolution, bool anAutoScaleImages, bool aFormFactorIsVGA)
		{
			this.m_AutoScaleImages = anAutoScaleImages;
			this.m_FormFactorIsVGA = aFormFactorIsVGA;

			//check whether factor resolution is VGA
			if (this.m_FormFactorIsVGA)
			{
				// ScaleFactor is set through the Margins type rather than an instance, so the
				// doubling reaches beyond this renderer.
				this.resolution = new SizeF(2.0f, 2.0f);
				//Set the Margin factor to double
				Margins.ScaleFactor = new SizeF(2.0f, 2.0f);
			}
			else
				resolution = aResolution;
		}

		/// <summary>
		/// PngImageCollection to draw tools' images.
		/// </summary>
		public PngImageCollection Images
		{
			get { return m_images; }
			set { m_images = value; }
		}

		#region Cursor

		/// <summary>
		/// Draws cursor using given graphics.
		/// </summary>
		/// <param name="gr">Graphics object</param>
		/// <param name="aDrawingHelper">Drawing helper that will draw with good quality</param>
		/// <param name="bounds">Rectangle to draw</param>
		/// <param name="aCursorSettings">CursorSettings for drawing</param>
		/// <param name="aFillDirection">gradient fill direction</param>
		public void DrawCursor(Graphics gr, DrawingHelper aDrawingHelper, Rectangle bounds, CursorSettings aCursorSettings, GradientFillDirection aFillDirection)
		{
			// Bounds (0,0,100,40) with margins of 2 on every side give a cursor rectangle of
			// (2,2,96,36).
			RectangleF r = GetBoundsF(bounds, aCursorSettings.Margins);
			float radius = ScaledBorderArch(aCursorSettings.CursorRadius);

			aDrawingHelper.SetSmoothingMode(SmoothingMode.SmoothingModeHighSpeed);

			// Gradient mode fills with the configured background ink; otherwise Color1 and Color4
			// get the same solid color. Either way the border is one pixel times the horizontal
			// scale, so 2 under VGA.
			if (aCursorSettings.UseGradient)
				aDrawingHelper.FillRoundedRect(gr,
					new Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height),
					radius, aCursorSettings.CursorBackground,
					aCursorSettings.BorderColor, 1 * resolution.Width, aFillDirection);
			else
			{
				InkColor bgrColor = new InkColor();
				bgrColor.Color1 = aCursorSettings.CursorColor;
				bgrColor.Color4 = bgrColor.Color1;

				aDrawingHelper.FillRoundedRect(gr,
					new Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height),
					radius, bgrColor,
					aCursorSettings.BorderColor, 1 * resolution.Width, aFillDirection);
			}
		}

		#endregion Cursor

		#region Tool

		/// <summary>
		/// Draws image and text for given tool.
		/// </summary>
		/// <param name="gr">Graphics object</param>
		/// <param name="aBounds">Tool bounds</param>
		/// <param name="imageIndex">image index</param>
		/// <param name="titleFont">titleFont</param>
		/// <param name="fontColor">fontColor</param>
		/// <param name="aTool">Tool object with it's layout settings.</param>
		public void DrawTool(Graphics gr, Rectangle aBounds, int imageIndex, Font titleFont, Color fontColor, Tool aTool)
		{
			// Image and text each take their own margins inside the same tool bounds, so they may
			// overlap; the text is drawn after the image and so lands on top of it.
			Rectangle imageRect = GetMarginizedBounds(aBounds, aTool.ImageMargins);
			DrawImage(gr, imageRect, imageIndex, aTool.StretchImage, aTool.ImageAlignment);

			Rectangle textRect = GetMarginizedBounds(aBounds, aTool.TextMargins);
			Common.TextRenderer.TextWrapper.DrawText(gr, textRect, aTool.Text, titleFont, fontColor, aTool.TextAlignment);
		}

		#endregion Tool

		#region Private methods

		private RectangleF GetBoundsF(Rectangle bounds, Margins margins)
		{
			Rectangle Rect = GetMarginizedBounds(bounds, margins);
			return new RectangleF(Rect.X, Rect.Y, Rect.Width, Rect.Height);
		}


		/// <summary>
		/// Width and height come from the far edges, so bounds X=10, Width=50 with Left=4, Right=6
		/// give X=14, Width=40. Margins larger than the bounds give a zero or negative size.
		/// </summary>
		private Rectangle GetMarginizedBounds(Rectangle bounds, Margins margins)
		{
			Rectangle r = new Rectangle();
			r.X = bounds.X + margins.Left;
			r.Y = bounds.Y + margins.Top;
			r.Width = (bounds.X + bounds.Width) - r.X - margins.Right;
			r.Height = (bounds.Y + bounds.Height) - r.Y - margins.Bottom;

			return r;
		}

		private void DrawImage(Graphics gr, Rectangle bounds, int index, bool stretchImage, Alignment alignment)
		{
			// Returns with nothing drawn for a negative index or an empty or inverted area.
			if ((index < 0) || (bounds.Height <= 0) || (bounds.Width <= 0))
				return;

			if (this.Images == null || index >= this.Images.Count)
				return;

			// A 16x16 image becomes 32x32 at a 2x2 scale and stays 16x16 with auto scaling off.
			SizeF scaleFactor = (m_AutoScaleImages) ? resolution : new SizeF(1, 1);
			PngImage img = this.Images[index];
			int imgWidth, imgHeight;
			Rectangle imgDestRect;

			Region r;

			imgWidth = (int)(img.Size.Width * scaleFactor.Width);
			imgHeight = (int)(img.Size.Height * scaleFactor.Height);

			imgDestRect = GetImageDestRect(bounds, imgWidth, imgHeight, stretchImage, alignment);

			// Clipping to the bounds stops an image that is larger than its area, or shifted by
			// alignment, from spilling outside it. ResetClip afterwards also drops any clip the
			// caller had set on gr.
			r = new Region(bounds);
			
			gr.Clip = r;

			img.Draw(gr, imgDestRect);
			
			gr.ResetClip();
			
			r.Dispose();
			
			r = null;
		}

		/// <summary>
		/// Gets the destination rectangle for the image
		/// </summary>
		protected virtual Rectangle GetImageDestRect(Rectangle aBounds, int anImgWidth, int anImgHeight, bool stretchImage, Alignment alignment)
		{
			// Stretching ignores the image size and returns the whole bounds.
			if (stretchImage)
				return aBounds;
			else
			{
				int hOffset = 0, vOffset = 0;
				
				// TopLeft and any value not listed keep both offsets at zero. With bounds width 40
				// and an image 32 wide, centered cases give hOffset 4. An image larger than its
				// bounds gives negative offsets, so it overhangs the edges and is then clipped.
				switch (alignment)
				{
					case Alignment.TopCenter:
						hOffset = (aBounds.Width - anImgWidth) / 2;
						break;
					
					case Alignment.TopRight:
						hOffset = (aBounds.Width - anImgWidth);
						break;

					case Alignment.MiddleLeft:
						vOffset = (aBounds.Height - anImgHeight) / 2;
						break;

					case Alignment.MiddleCenter:
						hOffset = (aBounds.Width - anImgWidth) / 2;
						vOffset = (aBounds.Height - anImgHeight) / 2;
						break;

					case Alignment.MiddleRight:
						hOffset = (aBounds.Width - anImgWidth);
						vOffset = (aBounds.Height - anImgHeight) / 2;
						break;

					case Alignment.BottomLeft:
						vOffset = (aBounds.Height - anImgHeight);
						break;

					case Alignment.BottomCenter:
						hOffset = (aBounds.Width - anImgWidth) / 2;
						vOffset = (aBounds.Height - anImgHeight);
						break;

					case Alignment.BottomRight:
						hOffset = (aBounds.Width - anImgWidth);
						vOffset = (aBounds.Height - anImgHeight);
						break;

				}
				return new Rectangle(aBounds.X + hOffset, aBounds.Y + vOffset, anImgWidth, anImgHeight);
			}
		}


		/// <summary>
		/// Gets real antialiased border radius.
		/// </summary>
		/// <param name="radius">radius</param>
		/// <returns>float</returns>
		float ScaledBorderArch(int radius)
		{
			// Radius 5 at a 2x scale yields 10; only the width axis of the scale is used.
			return (float)(resolution.Width * radius);
		}


		#endregion Private methods
	}
}
