/*
 * Holds the display settings of one toolbar item and reports every change through
 * INotifyPropertyChanged. The settings are its text, fonts and fore colors for the normal,
 * selected and highlighted states, image indices, alignments, margins, image stretching, an
 * enabled flag and a free tag. Each setter except Tag stores the value and raises PropertyChanged
 * with the property's name, so an owner can redraw or re-lay out on any change. The two Margins
 * objects are watched, and any edit inside them is forwarded as a single "Margins" change. The
 * ShouldSerialize and Reset methods follow the designer naming convention so only non-default
 * values are persisted, and the tool releases the Font objects it holds when they are replaced or
 * when it is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.ToolBar
{
    public class Tool : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// These defaults both set the starting values in the constructor and decide what the
        /// ShouldSerialize methods treat as non-default, so changing one changes both the initial
        /// value and what gets persisted.
        /// </summary>
        private const int CDefaultMargin = 3;
        private const int CDefaultImageIndex = 0;
        private const int CDefaultImageSelectedIndex = 0;
        private const bool CDefaultStretchImage = true;
        private const bool CDefaultEnabled = true;
        private const int CDefaultImageHighlightedIndex = 0;
        private static Alignment CDefaultTextAlignment = Alignment.MiddleCenter;
        private static Alignment CDefaultImageAlignmnent = Alignment.MiddleLeft;
        private static string CDefaultText = string.Empty;
        /// <summary>
        /// Font, FontSelected and FontHighlighted all start from this family, size and style, and
        /// their ShouldSerialize methods compare against these same three values.
        /// </summary>
        private static string CDefaultFontFamily = "Tahoma";
        private static float CDefaultFontSize = 9.0f;
        private static FontStyle CDefaultFontStyle = FontStyle.Regular;
        private static Color CDefaultForeColor = Color.White;
        private static Color CDefaultForeColorSelected = Color.Black;
        private Color CDefaultForeColorHighlighted = Color.Black;
        /// <summary>
        /// Not assigned in the constructor, so Text starts as null rather than CDefaultText.
        /// </summary>
        private string m_sText;
        private Margins m_ImageMargins;
        private Margins m_TextMargins;
        private Alignment m_ImageAligment;
        private Alignment m_TextAlignment;
        private Font m_Font;
        private Font m_FontSelected;
        private Color m_ForeColor;
        private Color m_ForeColorSelected;
        private int m_nImageIndexSelected;
        private bool m_bStretchImage;
        private bool m_bEabled;
        private int m_nImageIndex;
        private object m_Tag;
        private bool m_bDisposed;
        private int m_ImageHighlightedIndex;
        private Font m_FontHighlighted;
        private Color m_ForeColorHighlighted;

        public Tool()
        {
            // Tag starts as a fresh object, not null.
            m_Tag = new object();
            // Set through the property, which raises PropertyChanged, but no handler can be
            // attached yet at this point.
            Enabled = CDefaultEnabled;
            // The normal font must exist before the two clones below, which copy it through the
            // Font getter; each clone is a separate Font, so disposing or replacing one leaves the
            // others intact.
            m_Font = new Font(CDefaultFontFamily, CDefaultFontSize, CDefaultFontStyle);
            m_FontSelected = (Font)Font.Clone();
            m_FontHighlighted = (Font)Font.Clone();
            m_ForeColor = CDefaultForeColor;
            m_ForeColorSelected = CDefaultForeColorSelected;
            m_ForeColorHighlighted = CDefaultForeColorHighlighted;
            m_TextAlignment = CDefaultTextAlignment;
            m_ImageAligment = CDefaultImageAlignmnent;
            // Text and image margins get separate instances so editing one does not change the
            // other; both are assigned to fields directly, bypassing the setters, so their change
            // handlers are attached by hand just below.
            m_ImageMargins = new Margins(CDefaultMargin, CDefaultMargin, CDefaultMargin, CDefaultMargin);
            m_TextMargins = new Margins(CDefaultMargin, CDefaultMargin, CDefaultMargin, CDefaultMargin);
            m_bStretchImage = CDefaultStretchImage;
            ImageMargins.PropertyChanged += OnMarginsPropertyChanged;
            TextMargins.PropertyChanged += OnMarginsPropertyChanged;
            m_bDisposed = false;
        }

        public bool Enabled
        {
            get { return m_bEabled; }
            set
            {
                m_bEabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
            }
        }

        /// <summary>
        /// Returns true only when Enabled is false, since the default is true; a designer honouring
        /// this convention writes the value out only in that case.
        /// </summary>
        protected virtual bool ShouldSerializeEnabled()
        {
            return Enabled != CDefaultEnabled;
        }

        public int ImageIndex
        {
            get { return m_nImageIndex; }
            set
            {
                m_nImageIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ImageIndex"));
            }
        }

        protected virtual bool ShouldSerializeImageIndex()
        {
            return ImageIndex != CDefaultImageIndex;
        }

        public int ImageSelectedIndex
        {
            get { return m_nImageIndexSelected; }
            set
            {
                m_nImageIndexSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ImageSelectedIndex"));
            }
        }

        protected virtual bool ShouldSerializeImageSelectedIndex()
        {
            return ImageSelectedIndex != CDefaultImageSelectedIndex;
        }

        public int ImageHighlightedIndex
        {
            get { return m_ImageHighlightedIndex; }
            set
            {
                m_ImageHighlightedIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ImageHighlightedIndex"));
            }
        }

        protected virtual bool ShouldSerializeImageHighlightedIndex()
        {
            return ImageHighlightedIndex != CDefaultImageHighlightedIndex;
        }

        public bool StretchImage
        {
            get { return m_bStretchImage; }
            set
            {
                m_bStretchImage = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StretchImage"));
            }
        }

        protected virtual bool ShouldSerializeStretchImage()
        {
            return StretchImage != CDefaultStretchImage;
        }

        public Margins TextMargins
        {
            get { return m_TextMargins; }
            set
            {
                // The old Margins is detached first so that edits to it no longer reach this tool
                // once it has been replaced; null is accepted, and then no handler is attached.
                if (m_TextMargins != null)
                {
                    m_TextMargins.PropertyChanged -= OnMarginsPropertyChanged;
                }

                m_TextMargins = value;
                if (value != null)
                {
                    m_TextMargins.PropertyChanged += OnMarginsPropertyChanged;
                }

                OnPropertyChanged(new PropertyChangedEventArgs("TextMargins"));
            }
        }

        /// <summary>
        /// Detaches the current margins and creates a new instance of 3 on every side instead of
        /// editing the old one, so any other holder of the old object sees no change.
        /// </summary>
        public virtual void ResetTextMargins()
        {
            if (m_TextMargins != null)
            {
                m_TextMargins.PropertyChanged -= OnMarginsPropertyChanged;
            }

            m_TextMargins = new Margins(CDefaultMargin, CDefaultMargin, CDefaultMargin, CDefaultMargin);
            m_TextMargins.PropertyChanged += OnMarginsPropertyChanged;
            OnPropertyChanged(new PropertyChangedEventArgs("TextMargins"));
        }

        public string Text
        {
            get { return m_sText; }
            set
            {
                m_sText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Text"));
            }
        }

        protected virtual bool ShouldSerializeText()
        {
            return Text != CDefaultText;
        }

        public Alignment ImageAlignment
        {
            get { return m_ImageAligment; }
            set
            {
                m_ImageAligment = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ImageAlignment"));
            }
        }

        protected virtual bool ShouldSerializeImageAlignment()
        {
            return ImageAlignment != CDefaultImageAlignmnent;
        }

        public Margins ImageMargins
        {
            get { return m_ImageMargins; }
            set
            {
                if (m_ImageMargins != null)
                {
                    m_ImageMargins.PropertyChanged -= OnMarginsPropertyChanged;
                }

                // Same detach-then-attach steps as TextMargins, for the image margins.
                m_ImageMargins = value;
                if (value != null)
                {
                    m_ImageMargins.PropertyChanged += OnMarginsPropertyChanged;
                }

                OnPropertyChanged(new PropertyChangedEventArgs("ImageMargins"));
            }
        }

        public virtual void ResetImageMargins()
        {
            if (m_ImageMargins != null)
            {
                m_ImageMargins.PropertyChanged -= OnMarginsPropertyChanged;
            }

            m_ImageMargins = new Margins(CDefaultMargin, CDefaultMargin, CDefaultMargin, CDefaultMargin);
            m_ImageMargins.PropertyChanged += OnMarginsPropertyChanged;
            OnPropertyChanged(new PropertyChangedEventArgs("ImageMargins"));
        }

        public Alignment TextAlignment
        {
            get { return m_TextAlignment; }
            set
            {
                m_TextAlignment = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TextAlignment"));
            }
        }

        protected virtual bool ShouldSerializeTextAlignment()
        {
            return TextAlignment != CDefaultTextAlignment;
        }

        public Font Font
        {
            get { return m_Font; }
            set
            {
                // Ignores null and reassigning the same instance; otherwise the previous font is
                // disposed, so the tool takes ownership of each Font it is given and a caller must
                // not keep using a replaced font or share one Font between properties or tools.
                if (m_Font != value && value != null)
                {
                    m_Font.Dispose();
                    m_Font = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                }
            }
        }

        /// <summary>
        /// Compares family name, size and style only, so a font that differs just in unit or
        /// character set counts as default; for example the default family and size with
        /// FontStyle.Bold returns true because the style differs.
        /// </summary>
        protected virtual bool ShouldSerializeFont()
        {
            return Font.Name != CDefaultFontFamily ||
                   Font.Size != CDefaultFontSize ||
                   Font.Style != CDefaultFontStyle;
        }

        /// <summary>
        /// Follows the same ownership rule as Font: the replaced selected font is disposed.
        /// </summary>
        public Font FontSelected
        {
            get { return m_FontSelected; }
            set
            {
                if (m_FontSelected != value && value != null)
                {
                    m_FontSelected.Dispose();
                    m_FontSelected = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("FontSelected"));
                }
            }
        }

        protected virtual bool ShouldSerializeFontSelected()
        {
            return FontSelected.Name != CDefaultFontFamily ||
                   FontSelected.Size != CDefaultFontSize ||
                   FontSelected.Style != CDefaultFontStyle;
        }

        /// <summary>
        /// Follows the same ownership rule as Font: the replaced highlighted font is disposed.
        /// </summary>
        public Font FontHighlighted
        {
            get { return m_FontHighlighted; }
            set
            {
                if (m_FontHighlighted != value && value != null)
                {
                    m_FontHighlighted.Dispose();
                    m_FontHighlighted = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("FontHighlighted"));
                }
            }
        }

        protected virtual bool ShouldSerializeFontHighlighted()
        {
            return FontHighlighted.Name != CDefaultFontFamily ||
                   FontHighlighted.Size != CDefaultFontSize ||
                   FontHighlighted.Style != CDefaultFontStyle;
        }

        public Color ForeColor
        {
            get { return m_ForeColor; }
            set
            {
                m_ForeColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ForeColor"));
            }
        }

        /// <summary>
        /// Color's == also compares how the color was created, so Color.FromArgb(255, 255, 255) is
        /// not equal to Color.White and is reported as non-default here.
        /// </summary>
        protected virtual bool ShouldSerializeForeColor()
        {
            return ForeColor != CDefaultForeColor;
        }

        public Color ForeColorSelected
        {
            get { return m_ForeColorSelected; }
            set
            {
                m_ForeColorSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ForeColorSelected"));
            }
        }

        protected virtual bool ShouldSerializeForeColorSelected()
        {
            return ForeColorSelected != CDefaultForeColorSelected;
        }

        public Color ForeColorHighlighted
        {
            get { return m_ForeColorHighlighted; }
            set
            {
                m_ForeColorHighlighted = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ForeColorHighlighted"));
            }
        }

        protected virtual bool ShouldSerializeForeColorHighlighted()
        {
            return ForeColorHighlighted != CDefaultForeColorHighlighted;
        }

        /// <summary>
        /// Setting Tag raises no PropertyChanged, unlike the other properties of this class.
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        /// <summary>
        /// Tag is never serialized, whatever it holds.
        /// </summary>
        protected virtual bool ShouldSerializeTag()
        {
            return false;
        }

        /// <summary>
        /// Lets lists and property grids show the tool by its text; returns null while Text has
        /// never been set.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Both margin objects feed this one handler and it always reports the name Margins, so a
        /// listener cannot tell from the event whether text or image margins changed; replacing a
        /// whole Margins object instead reports TextMargins or ImageMargins.
        /// </summary>
        private void OnMarginsPropertyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Margins"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; an override should call the base method to
        /// keep listeners informed.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #region IDisposable

        /// <summary>
        /// Releases the fonts now and tells the garbage collector to skip the finalizer, since
        /// nothing is left for it to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fonts are released only when bDisposing is true, because on the finalizer path they may
        /// already have been finalized themselves; the m_bDisposed flag makes every call after the
        /// first do nothing.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                if (bDisposing)
                {
                    if (m_Font != null)
                    {
                        m_Font.Dispose();
                        // Each field is cleared after disposal, so the font getters return null
                        // once the tool is disposed.
                        m_Font = null;
                    }
                    if (m_FontSelected != null)
                    {
                        m_FontSelected.Dispose();
                        m_FontSelected = null;
                    }
                    if (m_FontHighlighted != null)
                    {
                        m_FontHighlighted.Dispose();
                        m_FontHighlighted = null;
                    }
                }
                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called and passes false, so it just marks the tool
        /// disposed without touching the fonts.
        /// </summary>
        ~Tool()
        {
            Dispose(false);
        }

        #endregion
    }
}
