using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Text;

namespace EvreRex.Keyboard
{
    /// <summary>
    /// Component of the virtual keyboard displayed on the device
    /// or emulator screen.
    /// </summary>
    public class Key : IDisposable
    {
        #region Protected Fields
        /// <summary>
        /// The three states (normal, focussed, pressed) each have their own background, border and
        /// label colour.
        /// </summary>
        InkColor _Background, _BackgroundFocussed, _BackgroundPressed;
        Color _BorderColor, _BorderColorFocussed, _BorderColorPressed;
        string _CustomText;
        string _FontFamily = null;
        FontStyle _FontStyle;
        double _FontSize;
        Color _ForeColor, _ForeColorFocussed, _ForeColorPressed;
        Point _Location;
        Keys _MappedKey;
        string _Name;
        int _Radius;
        Size _Size;
        Type _Type;
        SpecialKey _SpecialKey;
        private Bitmap _NormalImage, _FocussedImage, _PressedImage;
        private bool _IsChecked;


        private string _Image;
        private string _ImageFocussed;
        private string _ImagePressed;

        private MemoryStream _normalBitmapMS = null;
        private MemoryStream _focussedBitmapMS = null;
        private MemoryStream _pressedBitmapMS = null;

        int m_firstRow;
        int m_lastRow;
        int m_index;
        bool m_Focussed;
        #endregion

        /// <summary>
        /// Constructs a new instance of Key.
        /// </summary>
        public Key()
        {
        }

        /// <summary>
        /// Gets or sets the color used to display this key's label.
        /// </summary>
        /// <remarks>If the alpha (A) component of Color is zero, then no text is rendered.</remarks>
        [ExcludeFromSerialization]
        [XmlIgnore]
        public Color ForeColor
        {
            get
            {
                return _ForeColor;
            }
            set
            {
                if (value != _ForeColor)
                {
                    _ForeColor = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the color used to display this key's label (as integer).
        /// </summary>
        public int SerializeForeColor
        {
            set { this.ForeColor = Color.FromArgb(value); }
            get { return this.ForeColor.ToArgb(); }
        }
        /// <summary>
        /// Gets or sets the font style used to display this key's label.
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                return _FontStyle;
            }
            set
            {
                _FontStyle = value;
            }
        }

        public double FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the text to be shown on the key, based on its UnicodeChar values.
        /// </summary>
        public string CustomText
        {
            get
            {
                return _CustomText;
            }
            set
            {
                if (value != _CustomText)
                {
                    _CustomText = value;
                }
            }
        }

        /// <summary>
        /// Background of the key when it's not pressed.
        /// </summary>
        public InkColor Background
        {
            get { return _Background; }
            set
            {
                if (value != _Background)
                {
                    _Background = value;
                }
            }
        }

        /// <summary>
        /// Background of the focussed key. If not specified a default background is used.
        /// </summary>
        public InkColor BackgroundFocussed
        {
            get
            {
                return _BackgroundFocussed;
            }
            set
            {
                if (value != _BackgroundFocussed)
                {
                    _BackgroundFocussed = value;
                }
            }
        }

        /// <summary>
        /// Background of a key when it's pressed.
        /// </summary>
        public InkColor BackgroundPressed
        {
            get
            {
                return _BackgroundPressed;
            }
            set
            {
                if (value != _BackgroundPressed)
                {
                    _BackgroundPressed = value;
                }
            }
        }

        /// <summary>
        /// Function of the key
        /// </summary>
        public Type Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (value != _Type)
                {
                    _Type = value;
                }
            }
        }
        public SpecialKey SpecialKey
        {
            get
            {
                return _SpecialKey;
            }
            set
            {
                if (value != _SpecialKey)
                {
                    _SpecialKey = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets A Point representing the upper-left corner of the key rectangle, in pixels relative to parent.
        /// </summary>
        public Point Location
        {
            get
            {
                return _Location;
            }
            set
            {
                if (value != _Location)
                {
                    _Location = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets The size of the key.
        /// </summary>
        public Size Size
        {
            get{return _Size;}
            set
            {
                if (value != _Size)
                {
                    _Size = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the key's border.
        /// </summary>
        [ExcludeFromSerialization]
        [XmlIgnore]
        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                if (value != _BorderColor)
                {
                    _BorderColor = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the key's border (as integer).
        /// </summary>
        public int SerializeBorderColor
        {
            set { this.BorderColor = Color.FromArgb(value); }
            get { return this.BorderColor.ToArgb(); }
        }
        /// <summary>
        /// Get or sets the radius for drawing rounded corners.
        /// </summary>
        public int Radius
        {
            get
            {
                return _Radius;
            }
            set
            {
                if (value != _Radius)
                {
                    _Radius = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to display this key's label if it's focussed.
        /// </summary>
        /// <remarks>If the alpha (A) component of Color is zero, then no text is rendered.</remarks>
        [ExcludeFromSerialization]
        [XmlIgnore]
        public Color ForeColorFocussed
        {
            get { return _ForeColorFocussed; }
            set
            {
                if (value != _ForeColorFocussed)
                {
                    _ForeColorFocussed = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the color used to display this key's label if it's focussed (as int).
        /// </summary>
        public int SerializeForeColorFocussed
        {
            set { this.ForeColorFocussed = Color.FromArgb(value); }
            get { return this.ForeColorFocussed.ToArgb(); }
        }

        /// <summary>
        /// Gets or sets the color used to display this key's label when the key is pressed.
        /// </summary>
        /// <remarks>If the alpha (A) component of Color is zero, then no text is rendered.</remarks>
        [ExcludeFromSerialization]
        [XmlIgnore]
        public Color ForeColorPressed
        {
            get { return _ForeColorPressed; }
            set
            {
                if (value != _ForeColorPressed)
                {
                    _ForeColorPressed = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the color used to display this key's label when the key is pressed.
        /// As int.
        /// </summary>
        public int SerializeForeColorPressed
        {
            set { this.ForeColorPressed = Color.FromArgb(value); }
            get { return this.ForeColorPressed.ToArgb(); }
        }

        /// <summary>
        /// A null value is stored as an empty string, so after any set this never returns null.
        /// This is a separate string from NormalImageArr and does not touch the bitmap.
        /// </summary>
        public string ImageArr
        {
            get { return this._Image; }
            set
            {
                if (value != null) this._Image = value;
                else this._Image = string.Empty;
            }
        }
        public string ImageFocussedArr
        {
            get { return this._ImageFocussed; }
            set
            {
                if (value != null) this._ImageFocussed = value;
                else this._ImageFocussed = string.Empty;
            }
        }
        public string ImagePressedArr
        {
            get { return this._ImagePressed; }
            set
            {
                if (value != null) this._ImagePressed = value;
                else this._ImagePressed = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the color of the Key's border if its focussed.
        /// </summary>
        [XmlIgnore]
        [ExcludeFromSerialization]
        public Color BorderColorFocussed
        {
            get
            {
                return _BorderColorFocussed;
            }
            set
            {
                if (value != _BorderColorFocussed)
                {
                    _BorderColorFocussed = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the Key's border if its focussed.
        /// (As int.)
        /// </summary>
        public int SerializeBorderColorFocussed
        {
            set { this.BorderColorFocussed = Color.FromArgb(value); }
            get { return this.BorderColorFocussed.ToArgb(); }
        }

        /// <summary>
        /// Gets or sets the color of the Key's border if it's pressed.
        /// </summary>
        [ExcludeFromSerialization]
        [XmlIgnore]
        public Color BorderColorPressed
        {
            get
            {
                return _BorderColorPressed;
            }
            set
            {
                if (value != _BorderColorPressed)
                {
                    _BorderColorPressed = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the Key's border if it's pressed.
        /// (As int.)
        /// </summary>
        public int SerializeBorderColorPressed
        {
            set { this.BorderColorPressed = Color.FromArgb(value); }
            get { return this.BorderColorPressed.ToArgb(); }
        }
        public string SerializeFontFamily
        {
            // A null value becomes an empty string, so after any set this never returns null.
            set { if (value != null) this._FontFamily = value; else this._FontFamily = string.Empty; }
            get { return this._FontFamily; }
        }

        /// <summary>
        /// Gets or sets the name given to this Key.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the key which is mapped to this key.
        /// </summary>
        [XmlIgnore]
        [ExcludeFromSerialization]
        public Keys MappedKey
        {
            get
            {
                return _MappedKey;
            }
            set
            {
                if (value != _MappedKey)
                {
                    _MappedKey = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the key which is mapped to this key, represented as int.
        /// </summary>
        public int SerializedMappedKey
        {
            set
            {
                try
                {
                    this.MappedKey = (Keys)value;
                }
                catch (Exception)
                {
                    MessageBox.Show("There was problem with deserializing MappedKey property in key with name: " + Name);
                    this.MappedKey = Keys.None;
                }
            }
            get { return (int)this.MappedKey; }
        }

        [XmlIgnore]
        [ExcludeFromSerialization]
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; }
        }

        #region Images
        [ExcludeFromSerialization]
        [XmlIgnore]
        public Bitmap NormalImage
        {
            get { return _NormalImage; }
            set { _NormalImage = value; }
        }
        /// <summary>
        /// The bitmap is saved as Base64-encoded PNG bytes. With no image, the getter returns null
        /// rather than an empty string.
        /// </summary>
        public string NormalImageArr
        {
            get
            {
                if (NormalImage != null)
                {
                    byte[] serializedBitmap = GetByteArrayFromBitmap(NormalImage);
                    return Convert.ToBase64String(serializedBitmap);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    byte[] createBitmap = Convert.FromBase64String(value);
                    // The previous bitmap and its stream are released before the new ones replace
                    // them.
                    if (NormalImage != null)
                    {
                        DisposeBitmapAndStream(NormalImage, _normalBitmapMS);
                    }
                    // The stream is kept in a field instead of being disposed here, because a
                    // Bitmap created from a stream needs that stream to stay open for as long as
                    // the bitmap lives.
                    _normalBitmapMS = new MemoryStream(createBitmap);
                    NormalImage = new Bitmap(_normalBitmapMS);
                }
                else
                {
                    NormalImage = null;
                }
            }
        }
        [XmlIgnore]
        [ExcludeFromSerialization]
        public Bitmap FocussedImage
        {
            get { return _FocussedImage; }
            set { _FocussedImage = value; }
        }
        /// <summary>
        /// Same Base64 PNG scheme as NormalImageArr, for the focussed state.
        /// </summary>
        public string FocussedImageArr
        {
            get
            {
                if (FocussedImage != null)
                {
                    byte[] serializedBitmap = GetByteArrayFromBitmap(FocussedImage);
                    return Convert.ToBase64String(serializedBitmap);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    byte[] createBitmap = Convert.FromBase64String(value);
                    // The previous focussed bitmap and its stream are released before being
                    // replaced.
                    if (FocussedImage != null)
                    {
                        DisposeBitmapAndStream(FocussedImage, _focussedBitmapMS);
                    }
                    // The stream must outlive the bitmap built from it, so it is kept until the
                    // next replacement or Dispose.
                    _focussedBitmapMS = new MemoryStream(createBitmap);
                    FocussedImage = new Bitmap(_focussedBitmapMS);
                }
                else
                {
                    FocussedImage = null;
                }
            }
        }
        [XmlIgnore]
        [ExcludeFromSerialization]
        public Bitmap PressedImage
        {
            get { return _PressedImage; }
            set { _PressedImage = value; }
        }
        /// <summary>
        /// Same Base64 PNG scheme as NormalImageArr, for the pressed state.
        /// </summary>
        public string PressedImageArr
        {
            get
            {
                if (PressedImage != null)
                {
                    byte[] serializedBitmap = GetByteArrayFromBitmap(PressedImage);
                    return Convert.ToBase64String(serializedBitmap);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    byte[] createBitmap = Convert.FromBase64String(value);
                    // The previous pressed bitmap and its stream are released before being
                    // replaced.
                    if (PressedImage != null)
                    {
                        DisposeBitmapAndStream(PressedImage, _pressedBitmapMS);
                    }
                    // The stream must outlive the bitmap built from it, so it is kept until the
                    // next replacement or Dispose.
                    _pressedBitmapMS = new MemoryStream(createBitmap);
                    PressedImage = new Bitmap(_pressedBitmapMS);
                }
                else
                {
                    PressedImage = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates a new key.
        /// </summary>
        /// <returns></returns>
        public Key Clone()
        {
            // Reference members get their own copies, so disposing one key's bitmaps or
            // backgrounds does not affect the other. The cloned bitmaps have no backing stream of
            // their own.
            Key newKey = new Key();
            if (Background != null) newKey.Background = Background.Clone();
            if (BackgroundFocussed != null) newKey.BackgroundFocussed = BackgroundFocussed.Clone();
            if (BackgroundPressed != null) newKey.BackgroundPressed = BackgroundPressed.Clone();
            newKey.BorderColor = BorderColor;
            newKey.BorderColorFocussed = BorderColorFocussed;
            newKey.BorderColorPressed = BorderColorPressed;
            if (CustomText != null) newKey.CustomText = (string)CustomText.Clone();
            newKey.ForeColor = ForeColor;
            newKey.ForeColorFocussed = ForeColorFocussed;
            newKey.ForeColorPressed = ForeColorPressed;
            newKey.Location = new Point(Location.X, Location.Y);
            newKey.MappedKey = MappedKey;
            if (Name != null) newKey.Name = (string)Name.Clone();
            if (NormalImage != null) newKey.NormalImage = (Bitmap)NormalImage.Clone();
            if (FocussedImage != null) newKey.FocussedImage = (Bitmap)FocussedImage.Clone();
            if (PressedImage != null) newKey.PressedImage = (Bitmap)PressedImage.Clone();
            newKey.Radius = Radius;
            newKey.Size = new Size(Size.Width, Size.Height);
            newKey.SpecialKey = this.SpecialKey;
            newKey.Type = this.Type;
            // The field is copied directly, so a null font family stays null instead of becoming
            // an empty string through SerializeFontFamily.
            newKey._FontFamily = this._FontFamily;
            newKey.FontSize = this.FontSize;
            newKey.FontStyle = this.FontStyle;
            return newKey;
        }

        /// <summary>
        /// Releases a bitmap together with the stream it was loaded from. Either argument may be
        /// null.
        /// </summary>
        private void DisposeBitmapAndStream(Bitmap bmp, MemoryStream ms)
        {
            if (bmp != null)
            {
                bmp.Dispose();
                bmp = null;
            }
            if (ms != null)
            {
                ms.Close();
                ms.Dispose();
                ms = null;
            }
        }
        internal void SetLocation(Point location, bool mustRefresh)
        {
            _Location = location;
        }

        #region Bitmap Functions
        /// <summary>
        /// Always encodes as PNG, whatever format the bitmap was loaded from.
        /// </summary>
        private byte[] GetByteArrayFromBitmap(Bitmap TheBMP)
        {
            MemoryStream ms = new MemoryStream();
            TheBMP.Save(ms, ImageFormat.Png);
            byte[] bmpBytes = new byte[ms.Length];
            bmpBytes = ms.ToArray();
            ms.Close();
            ms.Dispose();
            ms = null;
            return bmpBytes;
        }
        #endregion

        #region IDispose
        /// <summary>
        /// Disposes all bitmaps. (normal, focused, pressed)
        /// </summary>
        public void Dispose()
        {
            // Releases the bitmaps and the streams that back them for all three states.
            DisposeBitmapAndStream(_PressedImage,_pressedBitmapMS);
            DisposeBitmapAndStream(_FocussedImage,_focussedBitmapMS);
            DisposeBitmapAndStream(_NormalImage,_normalBitmapMS);
        }
        #endregion

        #region Internal Methods

        internal int Index
        {
            get { return m_index; }
            set
            {
                if ( m_index != value)
                {
                    m_index = value;
                }
            }
        }

        /// <summary>
        /// Specifies the first row in the user's navigation grid that this button appears in.
        /// </summary>
        internal int FirstNavigationRow
        {
            get
            {
                return m_firstRow;
            }
            set
            {
                if (m_firstRow != value)
                {
                    m_firstRow = value;
                }
            }
        }
        /// <summary>
        /// Specifies the last row in the user's navigation grid that this button appears in.
        /// </summary>
        internal int LastNavigationRow
        {
            get
            {
                return m_lastRow;
            }
            set
            {
                if (m_lastRow != value)
                {
                    m_lastRow = value;
                }
            }
        }

        /// <summary>
        /// Gets the Key's center.
        /// </summary>
        internal Point Center
        {
            get
            {
                // Uses integer division, so odd sizes round down. For example, location (10,20)
                // with size (45,31) gives (32,35).
                return new Point(_Location.X + _Size.Width / 2, _Location.Y + _Size.Height / 2);
            }
        }

        internal Point TopCenter
        {
            get
            {
                Point thisPoint = this.Location;

                // Horizontal midpoint of the top edge. For example, X 10 with width 45 gives 32.
                return new Point(thisPoint.X + this.Size.Width / 2, this.Location.Y);
            }
        }

        internal Point BottomCenter
        {
            get
            {
                Point thisPoint = this.Location;

                // Midpoint of the bottom edge, one full height below Location.Y.
                return new Point(thisPoint.X + this.Size.Width / 2, this.Location.Y + this.Size.Height);
            }
        }

        internal Point LeftCenter
        {
            get
            {
                Point thisPoint = this.Location;

                // Midpoint of the left edge. The height is halved with integer division.
                return new Point(thisPoint.X, this.Location.Y + this.Size.Height / 2);
            }
        }

        internal Point RightCenter
        {
            get
            {
                Point thisPoint = this.Location;

                // Midpoint of the right edge, one full width to the right of Location.X.
                return new Point(thisPoint.X + this.Size.Width, this.Location.Y + this.Size.Height / 2);
            }
        }

        internal int Top
        {
            get
            {
                return this.Location.Y;
            }
        }

        internal int Bottom
        {
            get
            {
                // Right and Bottom are exclusive edges, Location plus Size, matching Rectangle.
                return this.Location.Y + this.Size.Height;
            }
        }

        internal int Left
        {
            get
            {
                return this.Location.X;
            }
        }

        internal int Right
        {
            get
            {
                return this.Location.X + this.Size.Width;
            }
        }

        internal Rectangle Rectangle
        {
            get
            {
                return new Rectangle(_Location.X, _Location.Y, _Size.Width, _Size.Height);
            }
        }

        public bool Focussed
        {
            get { return m_Focussed; }
            internal set
            {
                if (m_Focussed != value)
                {
                    m_Focussed = value;
                }
            }
        }

        #endregion
    }

    

    /// <summary>
    /// Layout of a virtual keyboard: its size, background and keys.
    /// </summary>
    public class Keyboard : IDisposable
    {
        #region Fields

        private System.Drawing.Size _size;
        private Bitmap _keyboardBackground;
        private List<Key> _keys;
        private InkColor _Background;
        private MemoryStream memStream;
        private string _keyboardBack;
        #endregion Fields

        
        #region Constructors (1)

        /// <summary>
        /// Initilizes defaults for member variables.
        /// </summary>
        public Keyboard()
        {
            // Default background used until a loaded layout sets one.
            this.Background = new InkColor(Color.FromArgb(103, 103, 103), Color.Transparent, Color.Transparent, Color.FromArgb(54, 54, 52));
        }

        #endregion Constructors

        #region Properties



        /// <summary>
        /// Gets or sets the Size of keyboard. It is also size of background image
        /// </summary>
        public Size Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// A null value is stored as an empty string. This string is separate from
        /// KeyboardBackgroundArr and does not change the bitmap.
        /// </summary>
        public string KeyboardImageArr
        {
            get
            {
                return this._keyboardBack;
            }
            set
            {
                if (value != null) this._keyboardBack = value;
                else this._keyboardBack = string.Empty;
            }
        }
        /// <summary>
        /// Background of the keyboard.
        /// </summary>
        public InkColor Background
        {
            get { return _Background; }
            set
            {
                if (value != _Background)
                {
                    this._Background = value;
                }
            }
        }


        [ExcludeFromSerialization]
        public Bitmap KeyboardBackground
        {
            get { return _keyboardBackground; }
            set { _keyboardBackground = value; }
        }
        /// <summary>
        /// The background bitmap is saved as Base64-encoded PNG. With no background, the getter
        /// returns null.
        /// </summary>
        public string KeyboardBackgroundArr
        {
            get
            {
                if (this.KeyboardBackground != null)
                {
                    byte[] serializedBitmap = GetByteArrayFromBitmap(this.KeyboardBackground);
                    return Convert.ToBase64String(serializedBitmap);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    byte[] createBitmap = Convert.FromBase64String(value);
                    // The old background and its stream are released before the new ones are
                    // created.
                    if (KeyboardBackground != null)
                    {
                        DisposeBitmapAndStream();
                    }
                    // The stream is kept because the bitmap built from it needs it to stay open.
                    this.memStream = new MemoryStream(createBitmap);
                    KeyboardBackground = new Bitmap(memStream);
                }
                else
                {
                    this.KeyboardBackground = null;
                }

            }
        }

        /// <summary>
        /// Gets collection of keys in this keyboard.
        /// </summary>
        public List<Key> Keys
        {
            get
            {
                // Created on first access, so callers never get null.
                if (this._keys == null)
                {
                    this._keys = new List<Key>();
                }
                return _keys;
            }
            set
            {
                // Assigning null empties the current list in place rather than replacing it, so
                // code holding the old reference also sees it empty.
                if (value == null)
                {
                    if (this._keys != null)
                    {
                        this._keys.Clear();
                    }
                    else
                    {
                        this._keys = new List<Key>();
                    }
                }
                else
                {
                    this._keys = value;
                }
            }
        }
        #endregion Properties


        private void DisposeBitmapAndStream()
        {
            if (KeyboardBackground != null)
            {
                KeyboardBackground.Dispose();
                KeyboardBackground = null;
            }
            if (memStream != null)
            {
                memStream.Close();
                memStream.Dispose();
                memStream = null;
            }
        }
        /// <summary>
        /// Always encodes as PNG, the format KeyboardBackgroundArr expects to read back.
        /// </summary>
        private byte[] GetByteArrayFromBitmap(Bitmap TheBMP)
        {
            MemoryStream ms = new MemoryStream();
            TheBMP.Save(ms, ImageFormat.Png);
            byte[] bmpBytes = new byte[ms.Length];
            bmpBytes = ms.ToArray();
            return bmpBytes;
        }

        #region IDisposable Members
        /// <summary>
        /// Disposes all keys and also the bitmap background.
        /// </summary>
        public void Dispose()
        {
            // Disposes every key's bitmaps, then empties the list, so the keyboard has no keys
            // afterwards.
            if (_keyboardBackground != null)
            {
                _keyboardBackground.Dispose();
                _keyboardBackground = null;
            }
            if (_keys != null)
            {
                foreach (Key k in _keys)
                {
                    k.Dispose();
                }
                _keys.Clear();
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Compares key indices by the horizontal location of the keys.
    /// </summary>
    internal class KeyLocationComparer : IComparer<int>
    {
        #region Construction

        /// <summary>
        /// Compares positions in this list rather than Key objects, so a list of indices can be
        /// sorted by the keys' X coordinate. The index list must only hold valid indices into
        /// aKeyList.
        /// </summary>
        public KeyLocationComparer(List<Key> aKeyList)
        {
            m_KeyList = aKeyList;
        }

        #endregion

        #region IComparer Members

        public int Compare(int x1, int x2)
        {
            int val1,val2;
            val1= m_KeyList[x1].Location.X;
            val2 = m_KeyList[x2].Location.X;
            // Keys with the same X compare equal, and List.Sort does not keep their original
            // order.
            if (val1 == val2) return 0;
            if (val1 > val2) return 1;
            return -1;
        }
        #endregion

        #region Private

        private List<Key> m_KeyList;

        #endregion
    }
}
