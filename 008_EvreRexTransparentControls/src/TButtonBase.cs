using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EvreRex.Common;
using EvreRex.Common.Layout;
using EvreRex.Common.TextRenderer;

namespace EvreRex.TransparentControls
{
  /// <summary>
  /// Base of the transparent buttons: an image picked by state (CurrentImage) and the text, each
  /// placed by its alignment inside its margins. The state images come from PNG files or
  /// resources and are rendered once onto cached bitmaps, which are dropped when the source
  /// changes.
  /// </summary>
  public abstract class TButtonBase : DoubleBufferingControl
  {
    #region State

    /// <summary>
    /// Held down (a push button) or checked (a check box).
    /// </summary>
    protected bool m_Pressed;

    /// <summary>
    /// The pointer is down on the control.
    /// </summary>
    protected bool m_Hover;

    protected Bitmap m_Image;
    protected Bitmap m_ImagePressed;
    protected Bitmap m_ImageFocused;
    protected Bitmap m_ImageFocusedPressed;
    protected Bitmap m_ImageDisabled;
    protected Bitmap m_ImageDisabledPressed;

    private Alignment m_TextAlignment = Alignment.MiddleCenter;
    private Alignment m_ImageAlignment = Alignment.MiddleCenter;
    private bool m_StretchImage;
    private bool m_PreventFocus;
    private int m_TextMarginLeft, m_TextMarginBottom;

    #endregion

    protected TButtonBase()
    {
      Text = ControlText;
    }

    #region Properties

    protected virtual string ControlText
    {
      get { return "TButton"; }
    }

    public override string Text
    {
      get { return base.Text; }
      set
      {
        if (base.Text != value)
        {
          base.Text = value;
          RedrawBackground();
        }
      }
    }

    public Alignment TextAlignment
    {
      get { return m_TextAlignment; }
      set { if (m_TextAlignment != value) { m_TextAlignment = value; RedrawBackground(); } }
    }

    public Alignment ImageAlignment
    {
      get { return m_ImageAlignment; }
      set { if (m_ImageAlignment != value) { m_ImageAlignment = value; RedrawBackground(); } }
    }

    /// <summary>
    /// Stretches the image over the whole control instead of placing it at its own size.
    /// </summary>
    public bool StretchImage
    {
      get { return m_StretchImage; }
      set { if (m_StretchImage != value) { m_StretchImage = value; RedrawBackground(); } }
    }

    /// <summary>
    /// When set, a tap does not move the focus to the control.
    /// </summary>
    public bool PreventFocus
    {
      get { return m_PreventFocus; }
      set { m_PreventFocus = value; }
    }

    public int TextMarginLeft
    {
      get { return m_TextMarginLeft; }
      set { if (m_TextMarginLeft != value) { m_TextMarginLeft = value; RedrawBackground(); } }
    }

    public int TextMarginBottom
    {
      get { return m_TextMarginBottom; }
      set { if (m_TextMarginBottom != value) { m_TextMarginBottom = value; RedrawBackground(); } }
    }

    protected Bitmap Image { get { return m_Image; } }
    protected Bitmap ImagePressed { get { return m_ImagePressed; } }
    protected Bitmap ImageFocused { get { return m_ImageFocused; } }
    protected Bitmap ImageFocusedPressed { get { return m_ImageFocusedPressed; } }
    protected Bitmap ImageDisabled { get { return m_ImageDisabled; } }
    protected Bitmap ImageDisabledPressed { get { return m_ImageDisabledPressed; } }

    /// <summary>
    /// The image for the present state; the base shows the normal image.
    /// </summary>
    protected virtual Bitmap CurrentImage
    {
      get { return Image; }
    }

    #endregion

    #region Image sources

    protected string GetPngImageFromFileString(PngImage aPng)
    {
      return (aPng != null) ? aPng.ImageFromFile : string.Empty;
    }

    protected string GetPngImageFromResxString(PngImage aPng)
    {
      return (aPng != null) ? aPng.ImageFromResx : string.Empty;
    }

    /// <summary>
    /// Replaces the source image by the PNG file, or clears it for an empty name; the cached
    /// bitmap rendered from the old source is dropped.
    /// </summary>
    protected void SetPngImageFromFileString(ref PngImage aPng, ref Bitmap aCache, string aFile)
    {
      DisposeObject(ref aPng);
      DisposeObject(ref aCache);
      if (!string.IsNullOrEmpty(aFile))
      {
        aPng = new PngImage();
        aPng.ImageFromFile = aFile;
      }
      RedrawBackground();
    }

    protected void SetPngImageFromResxString(ref PngImage aPng, ref Bitmap aCache, string aResource, Assembly anAssembly)
    {
      DisposeObject(ref aCache);
      if (string.IsNullOrEmpty(aResource))
        DisposeObject(ref aPng);
      else
        LoadPngImageResxFromAssembly(ref aPng, anAssembly, aResource);
      RedrawBackground();
    }

    /// <summary>
    /// Loads the named PNG resource of the assembly; when it is not there the image stays empty,
    /// so the caller's fallback applies.
    /// </summary>
    protected void LoadPngImageResxFromAssembly(ref PngImage aPng, Assembly anAssembly, string aResource)
    {
      DisposeObject(ref aPng);
      PngImage png = new PngImage();
      try
      {
        png.LoadImageFromAssembly(anAssembly, aResource);
        aPng = png;
      }
      catch (Exception)
      {
        png.Dispose();
      }
    }

    /// <summary>
    /// Replaces the source image by PNG data; a bitmap already rendered from the old source stays
    /// until the caller drops it.
    /// </summary>
    protected void LoadImageFromByteArray(byte[] aSource, ref PngImage aPng)
    {
      DisposeObject(ref aPng);
      aPng = new PngImage();
      aPng.LoadImageFromArray(aSource);
    }

    /// <summary>
    /// Renders the PNG at its own size onto a new transparent bitmap; with no PNG the bitmap is
    /// an empty 1x1 one, so the lookup is not repeated.
    /// </summary>
    protected void RenderImageOnBitmap(out Bitmap aBitmap, PngImage aPng)
    {
      if (aPng == null || aPng.Size.Width <= 0 || aPng.Size.Height <= 0)
      {
        aBitmap = new Bitmap(1, 1);
        return;
      }
      aBitmap = new Bitmap(aPng.Size.Width, aPng.Size.Height);
      using (Graphics g = Graphics.FromImage(aBitmap))
      {
        g.Clear(Color.Transparent);
        aPng.Draw(g, new Rectangle(Point.Empty, aPng.Size));
      }
    }

    protected static void DisposeObject<T>(ref T anObject) where T : class, IDisposable
    {
      if (anObject != null)
      {
        anObject.Dispose();
        anObject = null;
      }
    }

    #endregion

    #region Input

    protected bool Contains(int x, int y)
    {
      return ClientRectangle.Contains(x, y);
    }

    /// <summary>
    /// Tactile feedback of a click; the base gives none.
    /// </summary>
    protected virtual void Vibrate()
    {
    }

    /// <summary>
    /// Audible feedback of a click; the base gives none.
    /// </summary>
    protected virtual void PlaySound()
    {
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
        m_Hover = true;
      base.OnMouseDown(e);
      RedrawBackground();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      m_Hover = false;
      base.OnMouseUp(e);
      RedrawBackground();
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      RedrawBackground();
    }

    #endregion

    #region Drawing

    protected override void DrawBackGround(Graphics gxBack)
    {
      if (BackColor != Color.Transparent)
        gxBack.Clear(BackColor);
    }

    protected override void Draw(Graphics gxOff)
    {
      DrawImage(gxOff, CurrentImage, ImageAlignment);
      DrawText(gxOff);
    }

    protected void DrawImage(Graphics gxOff, Bitmap anImage, Alignment anAlignment)
    {
      if (anImage == null)
        return;
      if (StretchImage)
      {
        gxOff.DrawImage(anImage, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, anImage.Width, anImage.Height), GraphicsUnit.Pixel);
        return;
      }
      gxOff.DrawImage(anImage, AlignRectangle(new Size(anImage.Width, anImage.Height), ClientRectangle, anAlignment).Location);
    }

    protected virtual void DrawText(Graphics gxOff)
    {
      if (string.IsNullOrEmpty(Text) || ForeColor == Color.Transparent || Font == null)
        return;
      Rectangle bounds = new Rectangle(TextMarginLeft, 0,
        Width - TextMarginLeft, Height - TextMarginBottom);
      TextWrapper.DrawText(gxOff, bounds, Text, Font, Enabled ? ForeColor : SystemColors.GrayText, TextAlignment, TextWrappingModes.Auto);
    }

    /// <summary>
    /// Where a box of aSize lies inside aBounds for the nine-way alignment.
    /// </summary>
    internal static Rectangle AlignRectangle(Size aSize, Rectangle aBounds, Alignment anAlignment)
    {
      int x, y;
      switch (anAlignment)
      {
        case Alignment.TopLeft: case Alignment.MiddleLeft: case Alignment.BottomLeft:
          x = aBounds.X; break;
        case Alignment.TopRight: case Alignment.MiddleRight: case Alignment.BottomRight:
          x = aBounds.Right - aSize.Width; break;
        default:
          x = aBounds.X + (aBounds.Width - aSize.Width) / 2; break;
      }
      switch (anAlignment)
      {
        case Alignment.TopLeft: case Alignment.TopCenter: case Alignment.TopRight:
          y = aBounds.Y; break;
        case Alignment.BottomLeft: case Alignment.BottomCenter: case Alignment.BottomRight:
          y = aBounds.Bottom - aSize.Height; break;
        default:
          y = aBounds.Y + (aBounds.Height - aSize.Height) / 2; break;
      }
      return new Rectangle(new Point(x, y), aSize);
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject(ref m_Image);
        DisposeObject(ref m_ImagePressed);
        DisposeObject(ref m_ImageFocused);
        DisposeObject(ref m_ImageFocusedPressed);
        DisposeObject(ref m_ImageDisabled);
        DisposeObject(ref m_ImageDisabledPressed);
      }
      base.Dispose(disposing);
    }
  }
}
