/*
 * A label control drawn in two passes over DoubleBufferingControl. DrawBackGround paints the back
 * color, either as a plain clear or, when a border color or radius is set, as a rounded, bordered
 * rectangle through DrawingHelper. Draw clips to TextBounds and hands the text, font, color,
 * alignment and wrap mode to TextWrapper. Appearance setters store the value and call
 * RedrawBackground, except Font, which calls RedrawForeground. The obsolete opacity and alignment
 * properties translate onto BackgroundOpacityPercent and TextAlignment, and the ShouldSerialize
 * and Reset methods tell the Windows Forms designer which value counts as the default.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common;
using EvreRex.Common.TextRenderer;
using EvreRex.Common.Layout;
using EvreRex.Common.Drawing;

namespace EvreRex.TransparentControls
{
	public class TLabel : DoubleBufferingControl
	{
		/// <summary>
		/// Margins of 4 on each side are the designer defaults; the constructor applies them
		/// through ResetMarginLeftRight and ResetMarginTopBottom.
		/// </summary>
		private const int KDefaultTextMarginLeftRight = 4;
		private const int KDefaultTextMarginTopBottom = 4;
		/// <summary>
		/// Owns the rounded-rectangle drawing; MyDispose disposes it and sets it to null, and
		/// DrawBackGround checks for null before using it.
		/// </summary>
		private DrawingHelper m_DrawingHelper = new DrawingHelper();
		private TextWrappingModes m_WrapperMode = TextWrappingModes.NoWrap;
		/// <summary>
		/// MiddleCenter is the alignment that ShouldSerializeTextAlignment treats as the default
		/// and ResetTextAlignment restores.
		/// </summary>
		private EvreRex.Common.Layout.Alignment m_TextAlignment = EvreRex.Common.Layout.Alignment.MiddleCenter;

		// usage of BackgroundRadius property for making rounded edges ongoing skin
		// like Round Edges value=10. If value=0 we should not use rounding.
		private int m_BackgroundRadius = 0;
		// usage of property BackgroundBorederColor/Width to making border around region
		// if BackgoundBorderColor set to color.Transparent  we should not use bordering
		private Color m_BackgroundBorderColor = Color.Transparent;
		/// <summary>
		/// Border width reaches drawing only on the rounded path, that is, when the border color is
		/// not Transparent or the radius is not 0.
		/// </summary>
		private int m_BackgroundBorderWidth = 1;
		private int m_TextMarginLeftRight;
		private int m_TextMarginTopBottom;
		private Font m_Font;
		private System.ComponentModel.IContainer components = null;

		#region Visible Properties
		/// <summary>
		/// The setter redraws only when the color really changes; Color.Transparent makes
		/// DrawBackGround paint nothing.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				if (value != base.BackColor)
				{
					base.BackColor = value;
					RedrawBackground();
				}
			}
		}
		/// <summary>
		/// The designer writes BackColor only when it differs from Transparent, the value the
		/// constructor sets.
		/// </summary>
		protected virtual bool ShouldSerializeBackColor()
		{
			return BackColor != Color.Transparent;
		}
		protected virtual void resetBackColor()
		{
			BackColor = Color.Transparent;
		}

		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				if (value != base.ForeColor)
				{
					base.ForeColor = value;
					RedrawBackground();
				}
			}
		}

		/// <summary>
		/// The top and bottom margin is subtracted twice from Height in TextBounds, so a change
		/// both moves and shrinks the text area.
		/// </summary>
		public int MarginTopBottom
		{
			get
			{
				return m_TextMarginTopBottom;
			}
			set
			{
				if (m_TextMarginTopBottom != value)
				{
					m_TextMarginTopBottom = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeMarginTopBottom()
		{
			return MarginTopBottom != KDefaultTextMarginTopBottom;
		}
		protected virtual void ResetMarginTopBottom()
		{
			MarginTopBottom = KDefaultTextMarginTopBottom;
		}

		public int MarginLeftRight
		{
			get
			{
				return m_TextMarginLeftRight;
			}
			set
			{
				if (m_TextMarginLeftRight != value)
				{
					m_TextMarginLeftRight = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeMarginLeftRight()
		{
			return MarginLeftRight != KDefaultTextMarginLeftRight;
		}
		protected virtual void ResetMarginLeftRight()
		{
			MarginLeftRight = KDefaultTextMarginLeftRight;
		}

		public TextWrappingModes WrapperMode
		{
			get
			{
				return m_WrapperMode;
			}
			set
			{
				if (m_WrapperMode != value)
				{
					m_WrapperMode = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeWrapperMode()
		{
			return WrapperMode != TextWrappingModes.NoWrap;
		}
		protected virtual void ResetWrapperMode()
		{
			WrapperMode = TextWrappingModes.NoWrap;
		}

		[ObsoleteAttribute("Obsolete, please use BackgroundOpacityPercent property instead.", false)]
		public byte BackColorOpacity
		{
			get
			{
				// Converts the percent back to a 0-255 byte with truncation. Example: setting 150
				// stores (byte)(150/255*100) = 58, and reading gives (byte)(58*255/100) =
				// (byte)147.9 = 147, so a value need not survive a round trip.
				return (byte) (BackgroundOpacityPercent * 255f / 100f);
			}
			set
			{
				// Unlike most setters here, this one redraws even when the value is unchanged.
				BackgroundOpacityPercent = (byte) (value / 255f * 100f);
				RedrawBackground();
			}
		}
		/// <summary>
		/// Never serialized, so the designer never writes this obsolete property.
		/// </summary>
		protected virtual bool ShouldSerializeBackColorOpacity()
		{
			return false;
		}
		protected virtual void ResetBackColorOpacity()
		{
			BackColorOpacity = 150;
		}

		public EvreRex.Common.Layout.Alignment TextAlignment
		{
			get
			{
				return m_TextAlignment;
			}
			set
			{
				if (m_TextAlignment != value)
				{
					m_TextAlignment = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeTextAlignment()
		{
			return TextAlignment != Common.Layout.Alignment.MiddleCenter;
		}
		protected virtual void ResetTextAlignment()
		{
			TextAlignment = Common.Layout.Alignment.MiddleCenter;
		}
		
		[ObsoleteAttribute("Please use TextAlignment property instead.", false)]
		public StringAlignment TextAlignHorizontal
		{
			// Reads only the column of TextAlignment: the Left alignments give Near, the Right
			// ones give Far, and the three Center alignments fall through to Center.
			get
			{
				if ((TextAlignment == Common.Layout.Alignment.BottomLeft)
					|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
					|| (TextAlignment == Common.Layout.Alignment.TopLeft))
					return StringAlignment.Near;
				else if ((TextAlignment == Common.Layout.Alignment.BottomRight)
					|| (TextAlignment == Common.Layout.Alignment.MiddleRight)
					|| (TextAlignment == Common.Layout.Alignment.TopRight))
					return StringAlignment.Far;
				return StringAlignment.Center;
			}
			// Keeps the current row and replaces the column. Example: BottomCenter set to Far
			// becomes BottomRight; in each branch the final else covers the Top row.
			set
			{
				if (value == StringAlignment.Near)
				{ // left
					if ((TextAlignment == Common.Layout.Alignment.BottomRight)
						|| (TextAlignment == Common.Layout.Alignment.BottomLeft)
						|| (TextAlignment == Common.Layout.Alignment.BottomCenter))
						TextAlignment = Common.Layout.Alignment.BottomLeft;
					else if ((TextAlignment == Common.Layout.Alignment.MiddleCenter)
						|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
						|| (TextAlignment == Common.Layout.Alignment.MiddleRight))
						TextAlignment = Common.Layout.Alignment.MiddleLeft;
					else
						TextAlignment = Common.Layout.Alignment.TopLeft;
				}
				else if (value == StringAlignment.Center)
				{
					if ((TextAlignment == Common.Layout.Alignment.BottomRight)
						|| (TextAlignment == Common.Layout.Alignment.BottomLeft)
						|| (TextAlignment == Common.Layout.Alignment.BottomCenter))
						TextAlignment = Common.Layout.Alignment.BottomCenter;
					else if ((TextAlignment == Common.Layout.Alignment.MiddleCenter)
						|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
						|| (TextAlignment == Common.Layout.Alignment.MiddleRight))
						TextAlignment = Common.Layout.Alignment.MiddleCenter;
					else
						TextAlignment = Common.Layout.Alignment.TopCenter;
				}
				else
				{ // far
					if ((TextAlignment == Common.Layout.Alignment.BottomRight)
						|| (TextAlignment == Common.Layout.Alignment.BottomLeft)
						|| (TextAlignment == Common.Layout.Alignment.BottomCenter))
						TextAlignment = Common.Layout.Alignment.BottomRight;
					else if ((TextAlignment == Common.Layout.Alignment.MiddleCenter)
						|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
						|| (TextAlignment == Common.Layout.Alignment.MiddleRight))
						TextAlignment = Common.Layout.Alignment.MiddleRight;
					else
						TextAlignment = Common.Layout.Alignment.TopRight;
				}
			}
		}
		protected virtual bool ShouldSerializeTextAlignHorizontal()
		{
			return false;
		}
		public virtual void ResetTextAlignHorizontal()
		{
			// Centers horizontally but keeps the current row, so TopLeft resets to TopCenter.
			TextAlignHorizontal = StringAlignment.Center;
		}

		[ObsoleteAttribute("Please use TextAlignment property instead.", false)]
		public StringAlignment TextAlignVertical
		{
			// Reads only the row: Top alignments give Near, Middle ones give Center, and the
			// Bottom ones fall through to Far.
			get
			{
				if ((TextAlignment == Common.Layout.Alignment.TopLeft)
					|| (TextAlignment == Common.Layout.Alignment.TopRight)
					|| (TextAlignment == Common.Layout.Alignment.TopCenter))
					return StringAlignment.Near;
				else if ((TextAlignment == Common.Layout.Alignment.MiddleRight)
					|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
					|| (TextAlignment == Common.Layout.Alignment.MiddleCenter))
					return StringAlignment.Center;
				return StringAlignment.Far;
			}
			// Keeps the current column and replaces the row. Example: MiddleLeft set to Near
			// becomes TopLeft; the last else in each branch covers the Right column.
			set
			{
				if (value == StringAlignment.Near)
				{ // top
					if ((TextAlignment == Common.Layout.Alignment.BottomCenter)
						|| (TextAlignment == Common.Layout.Alignment.MiddleCenter)
						|| (TextAlignment == Common.Layout.Alignment.TopCenter))
						TextAlignment = Common.Layout.Alignment.TopCenter;
					else if ((TextAlignment == Common.Layout.Alignment.BottomLeft)
						|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
						|| (TextAlignment == Common.Layout.Alignment.TopLeft))
						TextAlignment = Common.Layout.Alignment.TopLeft;
					else TextAlignment = Common.Layout.Alignment.TopRight;
				}
				else if (value == StringAlignment.Center)
				{ // middle
					if ((TextAlignment == Common.Layout.Alignment.BottomCenter)
						|| (TextAlignment == Common.Layout.Alignment.MiddleCenter)
						|| (TextAlignment == Common.Layout.Alignment.TopCenter))
						TextAlignment = Common.Layout.Alignment.MiddleCenter;
					else if ((TextAlignment == Common.Layout.Alignment.BottomLeft)
						|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
						|| (TextAlignment == Common.Layout.Alignment.TopLeft))
						TextAlignment = Common.Layout.Alignment.MiddleLeft;
					else
						TextAlignment = Common.Layout.Alignment.MiddleRight;
				}
				else
				{ // far
					if ((TextAlignment == Common.Layout.Alignment.BottomCenter)
						|| (TextAlignment == Common.Layout.Alignment.MiddleCenter)
						|| (TextAlignment == Common.Layout.Alignment.TopCenter))
						TextAlignment = Common.Layout.Alignment.BottomCenter;
					else if ((TextAlignment == Common.Layout.Alignment.BottomLeft)
						|| (TextAlignment == Common.Layout.Alignment.MiddleLeft)
						|| (TextAlignment == Common.Layout.Alignment.TopLeft))
						TextAlignment = Common.Layout.Alignment.BottomLeft;
					else
						TextAlignment = Common.Layout.Alignment.BottomRight;
				}
			}
		}
		protected virtual bool ShouldSerializeTextAlignVertical()
		{
			return false;
		}
		public virtual void ResetTextAlignVertical()
		{
			TextAlignVertical = StringAlignment.Center;
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// Stores the font and calls RedrawForeground without a change check, so assigning
				// the same font still triggers the call.
				base.Font = value;
				RedrawForeground();
			}
		}

		public string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// Text changes redraw through RedrawBackground, the same path the other appearance
				// setters use.
				if (base.Text != value)
				{
					base.Text = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeText()
		{
			// The designer always writes Text, even when it equals ControlText.
			return true;
		}
		protected virtual void ResetText()
		{
			Text = ControlText;
		}
		/// <summary>
		/// Default text used by ResetText; subclasses can override it to supply their own.
		/// </summary>
		protected virtual string ControlText
		{
			get
			{
				return "TLabel";
			}
		}

		#endregion

		/// <summary>
		/// Sets a 100 by 20 size, a transparent background and border, 4-pixel margins and the
		/// default text. Each Reset goes through a property setter, so any value that changes here
		/// also requests a redraw.
		/// </summary>
		public TLabel()
			: base()
		{
			this.Size = new Size(100, 20);
			BackColor = Color.Transparent;
			m_BackgroundBorderColor = Color.Transparent;
			ResetMarginLeftRight();
			ResetMarginTopBottom();
			ResetText();
		}

		public Rectangle TextBounds
		{
			get
			{
				// Example: a 100 by 20 label with margins of 4 gives (4, 4, 92, 12). Margins
				// larger than half the size give a negative width or height.
				return new Rectangle(MarginLeftRight,
					MarginTopBottom, Width - 2 * MarginLeftRight, Height - 2 * MarginTopBottom);
			}
		}

		protected override void Draw(Graphics gxOff)
		{
			if ((ForeColor == Color.Transparent) || (Font == null))
				return;

			using (Region TextClipRegion = new Region(TextBounds))
			{
				// Clipping to TextBounds keeps wrapped or overflowing text out of the margins.
				// ResetClip afterwards leaves the off-screen Graphics unclipped for later drawing,
				// and the using block disposes the region.
				gxOff.Clip = TextClipRegion;
				TextWrapper.DrawText(gxOff, TextBounds, Text,
					Font, ForeColor, this.TextAlignment, WrapperMode);
				gxOff.ResetClip();
			}
		}

		protected override void DrawBackGround(Graphics gxBack)
		{
			// With a transparent back color no fill happens. A border color or a nonzero radius
			// selects the rounded path; otherwise the whole surface is cleared to BackColor.
			if (BackColor == Color.Transparent)
				return;
			if ((BackgroundBorderColor != Color.Transparent) || (BackgroundRadius != 0))
			{
				if (null != m_DrawingHelper)
				{
					// The rectangle stops at Width - 1 and Height - 1 so its right and bottom
					// edges stay inside the control, and all four ink colors are BackColor. Once
					// MyDispose has run, the helper is null and this path draws nothing.
					m_DrawingHelper.FillRoundedRect(gxBack,
					new Rectangle(0, 0, Width - 1, Height - 1),
					BackgroundRadius,
					new InkColor(BackColor, BackColor, BackColor, BackColor),
					BackgroundBorderColor,
					BackgroundBorderWidth,
					GradientFillDirection.LeftToRight);
				}
			}
			else
			{
				gxBack.Clear(BackColor);
			}
		}

		public int BackgroundRadius
		{
			get
			{
				return m_BackgroundRadius;
			}
			set
			{
				if (value != m_BackgroundRadius)
				{
					m_BackgroundRadius = value;
					RedrawBackground();
				}
			}
		}
		/// <summary>
		/// The designer treats 5 as the radius default and ResetBackroundRadius sets 5, while a new
		/// label starts at 0.
		/// </summary>
		protected virtual bool ShouldSerializeBackroundRadius()
		{
			return BackgroundRadius != 5;
		}
		protected virtual void ResetBackroundRadius()
		{
			BackgroundRadius = 5;
		}

		public Color BackgroundBorderColor
		{
			get
			{
				return m_BackgroundBorderColor;
			}
			set
			{
				if (value != m_BackgroundBorderColor)
				{
					m_BackgroundBorderColor = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeBackgroundBorderColor()
		{
			return BackgroundBorderColor != Color.Transparent;
		}
		protected virtual void ResetBackgroundBorderColor()
		{
			BackgroundBorderColor = Color.Transparent;
		}

		public int BackgroundBorderWidth
		{
			get
			{
				return m_BackgroundBorderWidth;
			}
			set
			{
				if (value != m_BackgroundBorderWidth)
				{
					m_BackgroundBorderWidth = value;
					RedrawBackground();
				}
			}
		}
		protected virtual bool ShouldSerializeBackgroundBorderWidth()
		{
			return BackgroundBorderWidth != 1;
		}
		protected virtual void ResetBackgroundBorderWidth()
		{
			BackgroundBorderWidth = 1;
		}

		/// <summary>
		/// Setting the helper to null makes a second call do nothing.
		/// </summary>
		public void MyDispose()
		{
			if (null != m_DrawingHelper)
			{
				m_DrawingHelper.Dispose(); // here working drawing buffers
				m_DrawingHelper = null;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed cleanup runs only when disposing is true; the base class is called in every
			// case.
			if (disposing)
			{
				MyDispose();
			}
			if (disposing && (null != components))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TLabel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "TLabel";
			this.ResumeLayout(false);

		}
	}
}
