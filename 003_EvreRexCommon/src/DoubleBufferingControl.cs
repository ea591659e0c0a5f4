/*
 * Composes a custom control's image from cached bitmap layers. The parent layer holds the parent's
 * pixels under the control, and the background layer blends DrawBackGround output over them at
 * BackgroundOpacity. The foreground layer runs Draw over a copy of that background, and the
 * control bitmap blends the foreground over the background at Opacity. Dirty flags cascade from
 * parent to background to foreground, so a layer is rebuilt only when it or a layer beneath it
 * changed. Parents implementing IControlBitmap pass their pixels to children through
 * GetMyBackground and announce changes through GraphicsChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreRex.Common
{
  public abstract class DoubleBufferingControl : UserControl, IControlBitmap
  {
    #region Protected members

    /// <summary>
    /// Each bitmap is paired with a Graphics that draws on it. Both are created lazily at the
    /// control's size during paint and released together on resize or dispose.
    /// </summary>
    protected Bitmap    m_BmpParent;
    protected Graphics  gfxParent;

    protected Bitmap    m_BmpBackground;
    protected Graphics  gfxBackground;
    
    protected Bitmap    m_BmpControlBitmap;
    protected Graphics  gfxControl;

    protected Bitmap    m_BmpForeground;
    protected Graphics  gfxForeground;

    protected bool DirtyBackground;
    protected bool DirtyForeground;
    protected bool DirtyParent;

    #endregion // Protected members

    #region Private members

    /// <summary>
    /// Kept so the GraphicsChanged handler can be detached from the previous parent when the
    /// control is moved.
    /// </summary>
    private Control oldParent = null;

    #endregion // Private members

    #region Public properties

    private byte m_OpacityPercent = 100;
    public virtual byte OpacityPercent
    {
      get { return m_OpacityPercent; }
      set
      {
        // Values above 100 are ignored without error. An accepted change rebuilds only the
        // foreground and control layers, since the background does not depend on it.
        if ((value != m_OpacityPercent) && (value <= 100) && (value >= 0))
        {
          m_OpacityPercent = value;
          RedrawForeground();
        }
      }
    }
    /// <summary>
    /// Follows the designer's ShouldSerialize/Reset naming pattern, so the value is written out
    /// only when it differs from 100.
    /// </summary>
    protected virtual bool ShouldSerializeOpacityPercent()
    {
      return OpacityPercent != 100;
    }
    protected virtual void ResetOpacityPercent()
    {
      OpacityPercent = 100;
    }

    private byte m_BackgroundOpacityPercent = 100;
    public virtual byte BackgroundOpacityPercent
    {
      get { return m_BackgroundOpacityPercent; }
      set
      {
        if ((value != m_BackgroundOpacityPercent) && (value <= 100) && (value >= 0))
        {
          m_BackgroundOpacityPercent = value;
          RedrawBackground();
        }
      }
    }
    protected virtual bool ShouldSerializeBackgroundOpacityPercent()
    {
      return BackgroundOpacityPercent != 100;
    }
    protected virtual void ResetBackgroundOpacityPercent()
    {
      BackgroundOpacityPercent = 100;
    }

    /// <summary>
    /// Controls opacity from 0/255 (0 firness) to 255/255 opacity
    /// </summary>
    protected byte Opacity
    {
      // Maps 0-100 percent onto 0-255 and truncates, so 50 percent gives 127.5, cast to 127.
      get { return (byte)((OpacityPercent * 255F) / 100F); }
    }

    protected byte BackgroundOpacity
    {
      get { return (byte)((BackgroundOpacityPercent * 255F) / 100F); }
    }
    #endregion

    protected bool DoubleBufferingEnabled = true;
    public DoubleBufferingControl()
    {
      InitializeComponent();

      // The composed control bitmap is cached only on Windows CE. Elsewhere OnPaint draws the
      // background and foreground layers straight onto the paint surface.
      DoubleBufferingEnabled = (System.Environment.OSVersion.Platform == PlatformID.WinCE);

      m_BmpBackground = null;
      m_BmpForeground = null;
      m_BmpControlBitmap = null;

      DirtyBackground = DirtyForeground = true;
      DirtyParent = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Graphics objects are disposed before the bitmaps so none outlives the image it draws on.
        DisposeGraphics();
        DisposeBitmaps();
      }
      if (disposing && (components != null)) 
      { 
        components.Dispose(); 
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Left empty so the default erase does not paint over the area that OnPaint fully covers with
    /// the composed layers.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    public virtual void RedrawParentBackground()
    {
      DirtyParent = true;
      RedrawBackground();
    }

    /// <summary>
    /// A background change always dirties the foreground too, because the foreground bitmap is
    /// rebuilt from a copy of the background.
    /// </summary>
    protected virtual void RedrawBackground()
    {
      DirtyForeground = true;
      DirtyBackground = true;

      Invalidate();
    }
    protected virtual void RedrawForeground()
    {
      DirtyForeground = true;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      {
        base.OnPaint(e);
        if (DoubleBufferingEnabled)
        {
          // Order matters here: the foreground layer is created from m_BmpBackground, so the
          // background must exist first.
          PrepareBackground();
          PrepareForeground();
          // draw foreground on control bitmap only when needed - 
          // when repaint is really needed
          if (DirtyForeground)
          {
            if (m_BmpControlBitmap == null)
            {
              m_BmpControlBitmap = new Bitmap(m_BmpBackground);
            }
            if (gfxControl == null)
            {
              gfxControl = Graphics.FromImage(m_BmpControlBitmap);
            }
            else
            {
              // A reused control bitmap must first be reset to the background, or the previous
              // foreground would remain under the new blend.
              gfxControl.DrawImage(m_BmpBackground, 0, 0);
            }

            // The foreground already contains the background beneath Draw's output, so blending it
            // at Opacity fades only the drawn content toward the background.
            EvreRex.Common.Drawing.BmGraphics.DrawAlpha(gfxControl, m_BmpForeground, Opacity, 0, 0);

            OnGraphicsChanged(EventArgs.Empty);

            DirtyForeground = false;
          }

          e.Graphics.DrawImage(m_BmpControlBitmap, 0, 0);
        }
        else
        {
          PrepareBackground();
          e.Graphics.DrawImage(m_BmpBackground, 0, 0);

          PrepareForeground();
          DirtyForeground = false;

          EvreRex.Common.Drawing.BmGraphics.DrawAlpha(e.Graphics, m_BmpForeground, Opacity, 0, 0);
        }
      }
    }

    /// <summary>
    /// Gives a child this control's pixels under the child's bounds, placing the area's top-left at
    /// 0,0 of gfx. Without a cached control bitmap, it renders a full paint into a temporary
    /// bitmap, which also rebuilds this control's dirty layers.
    /// </summary>
    public void GetMyBackground(Graphics gfx, Rectangle area)
    {
      if ((m_BmpControlBitmap == null) || (!DoubleBufferingEnabled))
      {
        using (Bitmap bmpBack = new Bitmap(Width, Height))
        {
          using (Graphics gfxBack = Graphics.FromImage(bmpBack))
          {
            OnPaint(new PaintEventArgs(gfxBack, area));
            gfx.DrawImage(bmpBack,
              new Rectangle(0, 0, area.Width, area.Height),
              area,
              GraphicsUnit.Pixel);
          }
        }
      }
      else
      {
        gfx.DrawImage(m_BmpControlBitmap, 0, 0, area, GraphicsUnit.Pixel);
      }
    }

    #region IControlBitmap Members

    public event GraphicsChangedEventHandler GraphicsChanged;
    /// <summary>
    /// Raised when the foreground or the control bitmap is recomposed, so children know to
    /// recapture their parent layer.
    /// </summary>
    protected virtual void OnGraphicsChanged(EventArgs args)
    {
      if (this.GraphicsChanged != null)
      {
        GraphicsChanged(this, new EventArgs());
      }
    }

    #endregion

    protected override void OnParentChanged(EventArgs e)
    {
      if ((oldParent != null) && (oldParent is IControlBitmap))
      {
        (oldParent as IControlBitmap).GraphicsChanged -= new GraphicsChangedEventHandler(OnParentGraphicsChanged);
      }
      if (Parent is IControlBitmap)
      {
        (Parent as IControlBitmap).GraphicsChanged += new GraphicsChangedEventHandler(OnParentGraphicsChanged);
      }
      oldParent = Parent;
      // Called even when the new parent raises no GraphicsChanged, so the parent layer is
      // recaptured on the next paint.
      OnParentGraphicsChanged(Parent, EventArgs.Empty);
    }

    protected virtual void OnParentGraphicsChanged(object sender, EventArgs args)
    {
      DirtyParent = true;
      RedrawBackground();
    }

    protected void PrepareBackground()
    {
      #region Prepare parent's bitmap

      if (m_BmpParent == null)
      {
        m_BmpParent = new Bitmap(Width, Height);
        gfxParent = Graphics.FromImage(m_BmpParent);
        
        // this is for I-Mate to not ignore parent and draw
        // vackground of its' parent again and again
        DirtyParent = true;
      }
      if (DirtyParent)
      {
        // A parent that composes bitmaps supplies its real pixels under Bounds. Any other parent
        // is approximated by its solid BackColor.
        if (Parent is IControlBitmap)
        {
          (Parent as IControlBitmap).GetMyBackground(gfxParent, Bounds);
        }
        else
        {
          gfxParent.Clear(Parent.BackColor);
        }
        DirtyParent = false;
      }
      #endregion // Prepare parent's bitmap

      #region Prepare background bitmap

      if ((m_BmpBackground == null) ||
          (gfxBackground == null))
      {
        m_BmpBackground = new Bitmap(m_BmpParent);
        gfxBackground = Graphics.FromImage(m_BmpBackground);
      }
      if (DirtyBackground)
      {
        // Resetting to the parent pixels first stops earlier background drawing from accumulating.
        gfxBackground.DrawImage(m_BmpParent, 0, 0);

        // Instantiating new bitmap is needed to do alpha-blending
        // if we pass background image as gfxSrc we will have
        // exception message like 'Graphics object is associated.. etc.'
        using (Bitmap bmp = new Bitmap(m_BmpBackground))
        {
          using (Graphics gfxUs = Graphics.FromImage(bmp)) 
          {
            DrawBackGround(gfxUs);
            
            // At 100 percent the drawn copy replaces the background outright, while at 0 the
            // parent pixels remain.
            EvreRex.Common.Drawing.BmGraphics.DrawAlpha(gfxBackground, bmp, BackgroundOpacity, 0, 0);
          }
        }

        DirtyBackground = false;
      }
      #endregion // Prepeare background bitmap
    }
    protected virtual void PrepareForeground()
    {
      #region Prepare foreground bitmap
      // DirtyForeground is left set here; OnPaint clears it after using the result.
      if (DirtyForeground)
      {
        if (m_BmpForeground == null)
        {
          m_BmpForeground = new Bitmap(m_BmpBackground);
          gfxForeground = Graphics.FromImage(m_BmpForeground);

          Draw(gfxForeground);
        }
        else
        {
          gfxForeground.DrawImage(m_BmpBackground, 0, 0);
          Draw(gfxForeground);
        }
        OnGraphicsChanged(EventArgs.Empty);
      }
      #endregion // Prepare foreground bitmap
    }

    protected abstract void Draw(Graphics gxOff);
    protected abstract void DrawBackGround(Graphics gxBack);

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      // All layers were sized at the old Width and Height, so they are released and rebuilt at the
      // new size on the next paint.
      DisposeGraphics();
      DisposeBitmaps();

      DirtyParent = true;
      RedrawBackground();
    }

    private void DisposeBitmaps()
    {
      if (m_BmpBackground != null)
      {
        m_BmpBackground.Dispose();
        m_BmpBackground = null;
      }
      if (m_BmpControlBitmap != null)
      {
        m_BmpControlBitmap.Dispose();
        m_BmpControlBitmap = null;
      }
      if (m_BmpForeground != null)
      {
        m_BmpForeground.Dispose();
        m_BmpForeground = null;
      }
      if (m_BmpParent != null)
      {
        m_BmpParent.Dispose();
        m_BmpParent = null;
      }
    }
    private void DisposeGraphics()
    {
      if (gfxControl != null)
      {
        gfxControl.Dispose();
        gfxControl = null;
      }
      if (gfxBackground != null)
      {
        gfxBackground.Dispose();
        gfxBackground = null;
      }
      if (gfxForeground != null)
      {
        gfxForeground.Dispose();
        gfxForeground = null;
      }
      if (gfxParent != null)
      {
        gfxParent.Dispose();
        gfxParent = null;
      }
    }

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      AutoScaleMode = AutoScaleMode.Dpi;
    }

    #endregion
  }
}
