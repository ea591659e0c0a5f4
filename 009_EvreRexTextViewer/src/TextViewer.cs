using System;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using EvreRex.Common.TextRenderer;
using EvreRex.Common.TouchInput;

namespace EvreRex.TextViewer
{
	/// <summary>
	/// Read-only text wrapped to the control's width. When the text is taller than the control and
	/// AutoScroll is set, it is dragged up and down by touch and an indicator scroll bar shows the
	/// position.
	/// </summary>
	public class TextViewer : DoubleBufferingControl, ITouchable, IVerticallyScrollable
	{
		private const int KTextMargin = 4;

		private readonly TouchHandler m_TouchHandler;
		private readonly VerticalIndicatorScrollBar m_ScrollBar;
		private DrawingHelper m_DrawingHelper = new DrawingHelper();
		private InkColor m_GradientBackground = new InkColor(Color.White, Color.Empty, Color.Empty, Color.White);
		private Color m_BorderColor = Color.Gray;
		private Alignment m_TextAlignment = Alignment.TopLeft;
		private ScrollbarAnimationType m_ScrollBarAnimationType = ScrollbarAnimationType.VisibleDuringScrolling;
		private int m_ScrollBarWidth = 5;
		private bool m_AutoScroll = true;
		private int m_OffsetY;
		private string[] m_Lines = new string[0];
		private int m_LineHeight;

		public TextViewer()
		{
			Size = new Size(100, 60);
			m_GradientBackground.PropertyChanged += delegate { RedrawBackground(); };
			m_ScrollBar = new VerticalIndicatorScrollBar(this, this);
			m_TouchHandler = new TouchHandler(this, this);
			ApplyScrollBarAnimationType();
		}

		#region Properties

		public override string Text
		{
			get { return base.Text; }
			set
			{
				if (base.Text != value)
				{
					base.Text = value;
					m_OffsetY = 0;
					WrapText();
				}
			}
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				WrapText();
			}
		}

		/// <summary>
		/// Colours of the background, drawn over BackColor inside the border.
		/// </summary>
		public InkColor GradientBackground
		{
			get { return m_GradientBackground; }
		}

		public Color BorderColor
		{
			get { return m_BorderColor; }
			set
			{
				if (m_BorderColor != value)
				{
					m_BorderColor = value;
					RedrawBackground();
				}
			}
		}

		public Alignment TextAlignment
		{
			get { return m_TextAlignment; }
			set
			{
				if (m_TextAlignment != value)
				{
					m_TextAlignment = value;
					RedrawForeground();
				}
			}
		}

		/// <summary>
		/// Whether a text taller than the control can be dragged and shows the scroll bar.
		/// </summary>
		public new bool AutoScroll
		{
			get { return m_AutoScroll; }
			set
			{
				if (m_AutoScroll != value)
				{
					m_AutoScroll = value;
					if (!value)
						OffsetY = 0;
					RedrawForeground();
				}
			}
		}

		public ScrollbarAnimationType ScrollBarAnimationType
		{
			get { return m_ScrollBarAnimationType; }
			set
			{
				if (m_ScrollBarAnimationType != value)
				{
					m_ScrollBarAnimationType = value;
					ApplyScrollBarAnimationType();
					RedrawForeground();
				}
			}
		}

		public int ScrollBarWidth
		{
			get { return m_ScrollBarWidth; }
			set
			{
				if (m_ScrollBarWidth != value && value > 0)
				{
					m_ScrollBarWidth = value;
					RedrawForeground();
				}
			}
		}

		public Color ScrollBarColor
		{
			get { return m_ScrollBar.ScrollBarColor; }
			set
			{
				m_ScrollBar.ScrollBarColor = value;
				RedrawForeground();
			}
		}

		public VerticalIndicatorScrollBar ScrollBar
		{
			get { return m_ScrollBar; }
		}

		#endregion

		#region ITouchable, IVerticallyScrollable

		public Size ViewDimensions
		{
			get { return new Size(Width, Height); }
		}

		/// <summary>
		/// The height of all wrapped lines with the margins; no wider than the control, as the text
		/// is wrapped to it.
		/// </summary>
		public Size DocumentDimensions
		{
			get { return new Size(Width, m_AutoScroll ? VerticalDocumentDimension : Height); }
		}

		public int OffsetX
		{
			get { return 0; }
			set { }
		}

		/// <summary>
		/// How far the text is scrolled up, in pixels.
		/// </summary>
		public int OffsetY
		{
			get { return m_OffsetY; }
			set
			{
				if (m_OffsetY != value)
				{
					m_OffsetY = value;
					RedrawForeground();
				}
			}
		}

		public Rectangle VerticalScrollBarArea
		{
			get { return new Rectangle(Width - m_ScrollBarWidth - 2, 2, m_ScrollBarWidth, Math.Max(0, Height - 4)); }
		}

		public int VerticalViewDimension
		{
			get { return Height; }
		}

		public int VerticalDocumentDimension
		{
			get { return m_Lines.Length * m_LineHeight + 2 * KTextMargin; }
		}

		/// <summary>
		/// A drag shows the scroll bar; the end of a drag or of the motion after it hides it
		/// again, and the text springs back inside its bounds.
		/// </summary>
		public void TouchAction(TouchEventType e, int beginX, int beginY, int endX, int endY)
		{
			switch (e)
			{
				case TouchEventType.Drag:
					if (m_ScrollBarAnimationType == ScrollbarAnimationType.VisibleDuringScrolling)
						m_ScrollBar.FadeIn();
					break;
				case TouchEventType.DragComplete:
				case TouchEventType.KineticComplete:
					int maxOffset = Math.Max(0, VerticalDocumentDimension - Height);
					OffsetY = Math.Max(0, Math.Min(maxOffset, OffsetY));
					if (m_ScrollBarAnimationType == ScrollbarAnimationType.VisibleDuringScrolling)
						m_ScrollBar.FadeOut();
					break;
			}
		}

		public void GetScrollbarBackground(Graphics gfx, Rectangle area)
		{
			if (m_BmpBackground != null)
				gfx.DrawImage(m_BmpBackground, 0, 0, area, GraphicsUnit.Pixel);
			else
				gfx.Clear(BackColor);
		}

		public void RedrawControl()
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(RedrawForeground));
			else
				RedrawForeground();
		}

		#endregion

		#region Drawing

		protected override void DrawBackGround(Graphics gxBack)
		{
			if (BackColor != Color.Transparent)
				gxBack.Clear(BackColor);
			if (m_DrawingHelper != null && Width > 1 && Height > 1)
				m_DrawingHelper.FillRoundedRect(gxBack, new Rectangle(0, 0, Width - 1, Height - 1), 0,
					m_GradientBackground, m_BorderColor, 1, GradientFillDirection.TopToBottom);
		}

		protected override void Draw(Graphics gxOff)
		{
			if (m_Lines.Length > 0 && ForeColor != Color.Transparent)
			{
				Rectangle bounds = new Rectangle(KTextMargin, KTextMargin - m_OffsetY, TextWidth, VerticalDocumentDimension - 2 * KTextMargin);
				gxOff.Clip = new System.Drawing.Region(new Rectangle(0, 0, Width, Height));
				TextWrapper.DrawText(gxOff, bounds, m_Lines, Font, ForeColor, m_TextAlignment);
				gxOff.ResetClip();
			}
			if (m_AutoScroll && m_ScrollBarAnimationType != ScrollbarAnimationType.Off && VerticalDocumentDimension > Height)
				m_ScrollBar.Draw(gxOff);
		}

		#endregion

		#region Input and layout

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (m_AutoScroll)
				m_TouchHandler.MouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_AutoScroll)
				m_TouchHandler.MouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_AutoScroll)
				m_TouchHandler.MouseUp(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			WrapText();
		}

		private int TextWidth
		{
			get { return Math.Max(1, Width - 2 * KTextMargin - m_ScrollBarWidth - 2); }
		}

		private void WrapText()
		{
			if (string.IsNullOrEmpty(Text) || Width <= 0)
			{
				m_Lines = new string[0];
			}
			else
			{
				using (Graphics gr = CreateGraphics())
				{
					m_Lines = TextViewerWrapper.WrapText(gr, Font, Text, TextWidth);
					m_LineHeight = (int)Math.Ceiling(gr.MeasureString("Ag", Font).Height);
				}
			}
			RedrawForeground();
		}

		private void ApplyScrollBarAnimationType()
		{
			if (m_ScrollBarAnimationType == ScrollbarAnimationType.AlwaysVisible)
				m_ScrollBar.Opacity = m_ScrollBar.MaxOpacity;
			else if (m_ScrollBarAnimationType == ScrollbarAnimationType.VisibleDuringScrolling)
				m_ScrollBar.Opacity = 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_TouchHandler.Dispose();
				m_ScrollBar.Dispose();
				if (m_DrawingHelper != null)
				{
					m_DrawingHelper.Dispose();
					m_DrawingHelper = null;
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
