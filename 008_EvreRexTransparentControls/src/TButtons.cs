using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.TransparentControls
{
  /// <summary>
  /// A push button drawn as a rounded gradient box, with its own colours and border for the
  /// normal, focused, pressed and disabled states, an optional icon and the text.
  /// </summary>
  public class TVistaButton : TButtonBase
  {
    private readonly InkColor m_GradientBackground = new InkColor(Color.FromArgb(177, 216, 233), Color.Empty, Color.Empty, Color.FromArgb(57, 99, 175));
    private readonly InkColor m_GradientBackgroundFocused = new InkColor(Color.FromArgb(200, 230, 245), Color.Empty, Color.Empty, Color.FromArgb(80, 130, 200));
    private readonly InkColor m_GradientBackgroundPressed = new InkColor(Color.FromArgb(57, 99, 175), Color.Empty, Color.Empty, Color.FromArgb(177, 216, 233));
    private readonly InkColor m_GradientBackgroundDisabled = new InkColor(Color.LightGray, Color.Empty, Color.Empty, Color.Gray);
    private Color m_BorderColor = Color.FromArgb(28, 81, 157);
    private Color m_BorderColorFocused = Color.FromArgb(28, 81, 157);
    private Color m_BorderColorPressed = Color.FromArgb(28, 81, 157);
    private Color m_BorderColorDisabled = Color.Gray;
    private int m_BorderWidth = 1;
    private int m_Radius = 5;
    private bool m_FocusIndicationEnabled = true;
    private Point m_IconPosition = Point.Empty;
    private PngImage m_PngIcon;
    private Bitmap m_Icon;
    private DrawingHelper m_DrawingHelper = new DrawingHelper();

    public TVistaButton()
    {
      Size = new Size(100, 40);
      BackColor = Color.Transparent;
      InkColor[] inks = { m_GradientBackground, m_GradientBackgroundFocused, m_GradientBackgroundPressed, m_GradientBackgroundDisabled };
      foreach (InkColor ink in inks)
        ink.PropertyChanged += delegate { RedrawBackground(); };
    }

    protected override string ControlText
    {
      get { return "TVistaButton"; }
    }

    public InkColor GradientBackground { get { return m_GradientBackground; } }
    public InkColor GradientBackgroundFocused { get { return m_GradientBackgroundFocused; } }
    public InkColor GradientBackgroundPressed { get { return m_GradientBackgroundPressed; } }
    public InkColor GradientBackgroundDisabled { get { return m_GradientBackgroundDisabled; } }

    public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; RedrawBackground(); } }
    public Color BorderColorFocused { get { return m_BorderColorFocused; } set { m_BorderColorFocused = value; RedrawBackground(); } }
    public Color BorderColorPressed { get { return m_BorderColorPressed; } set { m_BorderColorPressed = value; RedrawBackground(); } }
    public Color BorderColorDisabled { get { return m_BorderColorDisabled; } set { m_BorderColorDisabled = value; RedrawBackground(); } }
    public int BorderWidth { get { return m_BorderWidth; } set { m_BorderWidth = value; RedrawBackground(); } }
    public int Radius { get { return m_Radius; } set { m_Radius = value; RedrawBackground(); } }

    /// <summary>
    /// Whether the focused state gets its own colours; otherwise a focused button looks normal.
    /// </summary>
    public bool FocusIndicationEnabled { get { return m_FocusIndicationEnabled; } set { m_FocusIndicationEnabled = value; RedrawBackground(); } }

    /// <summary>
    /// Where the icon's top left corner is, inside the button.
    /// </summary>
    public Point IconPosition { get { return m_IconPosition; } set { m_IconPosition = value; RedrawBackground(); } }

    /// <summary>
    /// The icon, a PNG resource of the assembly that sets this property.
    /// </summary>
    public string ImageResxIcon
    {
      get { return GetPngImageFromResxString(m_PngIcon); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPngImageFromResxString(ref m_PngIcon, ref m_Icon, value, Assembly.GetCallingAssembly()); }
    }

    /// <summary>
    /// The column of TextAlignment: Near left, Center centre, Far right; the row is kept.
    /// </summary>
    public StringAlignment TextAlignHorizontal
    {
      get
      {
        switch (TextAlignment)
        {
          case Alignment.TopLeft: case Alignment.MiddleLeft: case Alignment.BottomLeft: return StringAlignment.Near;
          case Alignment.TopRight: case Alignment.MiddleRight: case Alignment.BottomRight: return StringAlignment.Far;
          default: return StringAlignment.Center;
        }
      }
      set
      {
        int row = ((int)TextAlignment) / 3;
        int column = (value == StringAlignment.Near) ? 0 : (value == StringAlignment.Center) ? 1 : 2;
        TextAlignment = (Alignment)(row * 3 + column);
      }
    }

    protected override void DrawBackGround(Graphics gxBack)
    {
      base.DrawBackGround(gxBack);
      InkColor ink = m_GradientBackground;
      Color border = m_BorderColor;
      if (!Enabled)
      {
        ink = m_GradientBackgroundDisabled;
        border = m_BorderColorDisabled;
      }
      else if (m_Hover || m_Pressed)
      {
        ink = m_GradientBackgroundPressed;
        border = m_BorderColorPressed;
      }
      else if (Focused && m_FocusIndicationEnabled)
      {
        ink = m_GradientBackgroundFocused;
        border = m_BorderColorFocused;
      }
      if (m_DrawingHelper != null && Width > 1 && Height > 1)
        m_DrawingHelper.FillRoundedRect(gxBack, new Rectangle(0, 0, Width - 1, Height - 1), m_Radius, ink,
          m_BorderWidth > 0 ? border : Color.Transparent, m_BorderWidth, GradientFillDirection.TopToBottom);
    }

    protected override void Draw(Graphics gxOff)
    {
      if (m_PngIcon != null && m_Icon == null)
        RenderImageOnBitmap(out m_Icon, m_PngIcon);
      if (m_Icon != null)
        gxOff.DrawImage(m_Icon, m_IconPosition);
      DrawText(gxOff);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject(ref m_PngIcon);
        DisposeObject(ref m_Icon);
        DisposeObject(ref m_DrawingHelper);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// A button drawn as a picture, a second picture while it is held down, with the text over it.
  /// </summary>
  public class TImageButton : TButtonBase
  {
    private PngImage m_PngNormal;
    private PngImage m_PngPressed;

    public TImageButton()
    {
      Size = new Size(64, 64);
      BackColor = Color.Transparent;
    }

    protected override string ControlText
    {
      get { return "TImageButton"; }
    }

    /// <summary>
    /// The picture, a PNG resource of the assembly that sets this property.
    /// </summary>
    public string ImageResxNormal
    {
      get { return GetPngImageFromResxString(m_PngNormal); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPngImageFromResxString(ref m_PngNormal, ref m_Image, value, Assembly.GetCallingAssembly()); }
    }

    public string ImageResxPressed
    {
      get { return GetPngImageFromResxString(m_PngPressed); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetPngImageFromResxString(ref m_PngPressed, ref m_ImagePressed, value, Assembly.GetCallingAssembly()); }
    }

    /// <summary>
    /// The pressed picture while held down, if there is one; otherwise the normal picture.
    /// </summary>
    protected override Bitmap CurrentImage
    {
      get
      {
        if (m_Hover && m_PngPressed != null)
        {
          if (m_ImagePressed == null)
            RenderImageOnBitmap(out m_ImagePressed, m_PngPressed);
          return m_ImagePressed;
        }
        if (m_Image == null && m_PngNormal != null)
          RenderImageOnBitmap(out m_Image, m_PngNormal);
        return m_Image;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject(ref m_PngNormal);
        DisposeObject(ref m_PngPressed);
      }
      base.Dispose(disposing);
    }
  }
}
