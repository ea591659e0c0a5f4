/*
 * A self-drawn single-line text box that keeps its own text, selection, caret and horizontal
 * scroll offset, and paints all of them itself. Keyboard and mouse input is routed into small
 * editing helpers. Every edit passes through ReplaceText, which checks the candidate text against
 * m_Regex and MaxLength before assigning Text. After a change, SetTextOffset works out the pixel
 * scroll offset m_iTextOffset for the character near the caret, and UpdateCursor then turns the
 * caret index into pixel coordinates using that offset, so SetTextOffset has to run first.
 * DrawBackGround paints the rounded fill and border, while Draw paints the clear button,
 * selection, text or shadow text, and caret inside m_RectDisplayedTextBounds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using EvreRex.Common.Drawing.Native;
using EvreRex.Common.Layout;

// ReSharper disable RedundantNameQualifier

// ReSharper disable ForCanBeConvertedToForeach

namespace EvreRex.RoundTextBox
{
	#region Class RoundTextBox

	/// <summary>
	///     Represents a Windows custom RoundTextBox control.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class RoundTextBox : DoubleBufferingControl
	{
		#region Fields

		#region Static Fields

		/// <summary>
		/// Default values used to initialise fields and, in the ShouldSerialize/Reset pairs, to
		/// decide whether the designer writes a property or resets it.
		/// </summary>
		private static Color KDefaultBorderColor = Color.FromArgb( 140, 134, 132);
		private static Color KDefaultBorderColorFocused = Color.FromArgb( 140, 134, 132);
		private static Color KDefaultShadowTextColor = Color.Gray;
		private static string KDefaultText = string.Empty;
		private static Color KDefaultBackColor = Color.White;
		private static Color KDefaultForeColor = Color.Black;
		private static int KDefaultRadius = 8;
		private static bool KDefaultClearButtonEnabled = false;
		private static Color KDefaultClearButtonColor = Color.FromArgb( 175, 177, 179);
		private static int KDefaultImageIndexNormal = 0;
		private static int KDefaultImageIndexPressed = 0;
		private static TextAlignment KDefaultTextAlign = TextAlignment.Left;
		public static bool UseManagedGradient = false;

		#endregion

		/// <summary>
		/// Initial corner radius used by the constructor, while ResetRadius and
		/// ShouldSerializeRadius compare against KDefaultRadius.
		/// </summary>
		private const int KDefaultBorderArch = 8;
		/// <summary>
		/// Size at 96 DPI, multiplied by m_ScaleFactor in the constructor and ResetSize. At a
		/// factor of 1.5 the result is 240 x 34, because 23 * 1.5 = 34.5 is truncated.
		/// </summary>
		private const int KDefaultWidth = 160;
		private const int KDefaultHeight = 23;

		private const bool KDefaultNumericInputOnly = false;

		/// <summary>
		/// Insets of the text area from the control edges, read by GetDisplayedTextBounds and
		/// GetClearButtonRectangle.
		/// </summary>
		private const int KDefaultMarginsTop = 2;
		private const int KDefaultMarginsBottom = 2;
		private const int KDefaultMarginsLeft = 6;
		private const int KDefaultMarginsRight = 6;

		private const bool KDefaultReadOnly = false;

		// Image bounds ratio
		private const float KLeftMargin = 0.025f;
		private const float KRightMargin = 0.025f;
		/// <summary>
		/// Fraction of the control height used as the side of the square clear button. A height of
		/// 23 gives Math.Round(15.41) = 15.
		/// </summary>
		private const float KImageHeight = 0.67f;
		private const float KImageMargin = 0.025f;
		private const float KTextBoxTopMargin = 0.1f;
		private const float KTextBoxLeftMargin = 0.05f;

		private const float KFontToHeightRatio = (float)3.0;
		/// <summary>
		/// Measured in UpdateCursor so the caret height depends only on the font, not on the
		/// characters actually typed.
		/// </summary>
		private const string KMaxStringHeight = "_ŇÉÚŘ";
		/// <summary>
		/// '\0' means no masking: GetDisplayedText only substitutes characters when PasswordChar is
		/// non-zero.
		/// </summary>
		private const char KDefaultPasswordChar = '\0';
		private const int KBorderWidth = 1;
		private const int KCursorWidth = 1;
		/// <summary>
		/// The caret timer toggles visibility every 500 ms. The scroll timer moves the drag
		/// selection one character every 50 ms.
		/// </summary>
		private const int KCursorInterval = 500;
		private const int KScrollInterval = 50;
		private const InputType KDefaultInputType = InputType.All;
		/// <summary>
		/// Upper bound on Text length. ReplaceText rejects any edit whose result would be longer.
		/// </summary>
		private const int KDefaultMaxLength = 32767;

		private string KDefaultShadowText = "Type text here...";
		private Color KSelectionColor = Color.FromArgb( 136, 195, 255 );
		private Color KCursorColor = Color.Black;

		/// <summary>
		/// Ratio of the current auto-scale dimensions to 96, later replaced in ScaleControl. It
		/// scales the default size, border width, caret width and the clear-button stroke.
		/// </summary>
		private SizeF m_ScaleFactor;

		#region Border Arches

		/// <summary>
		/// Corner radius in pixels. The Radius setter never lets it go below zero.
		/// </summary>
		private int m_nRadius;

		#endregion

		/// <summary>
		/// Border colours chosen in DrawBackGround by focus state. OnGotFocus and OnLostFocus only
		/// redraw the background when the two differ.
		/// </summary>
		private Color m_BorderColor = KDefaultBorderColor;
		private Color m_BorderColorFocused = KDefaultBorderColorFocused;

		private Color m_ShadowTextColor = KDefaultShadowTextColor;
		private DrawingHelper m_DrawingHelper = null;

		private string m_sShadowText;
		private bool m_bReadOnly = KDefaultReadOnly;
		private char m_cPasswordCharacter = KDefaultPasswordChar;
		private InputType m_InputType = KDefaultInputType;
		/// <summary>
		/// Selection as character indices into Text. selectText clamps the start into
		/// 0..Text.Length and never lets start plus length run past Text.Length.
		/// </summary>
		private int m_nSelectionStart;
		private int m_nSelectionLength;
		private Color m_CursorColor;
		private Color m_SelectionColor;
		private TextAlignment m_TextAlign = KDefaultTextAlign;

		/// <summary>
		/// The constructor subscribes to this object's PropertyChanged, so editing a single margin
		/// recomputes the text area and caret.
		/// </summary>
		private Margins m_Margins = new Margins( KDefaultMarginsLeft, KDefaultMarginsTop, KDefaultMarginsRight, KDefaultMarginsBottom );
		/// <summary>
		/// True only between a mouse press on the clear button and the following mouse up. It
		/// selects the pressed image and is required before OnMouseUp clears the text.
		/// </summary>
		private bool m_bClearButtonDown = false;
		/// <summary>
		/// Set by UpdateClearButton. While true, GetDisplayedTextBounds narrows the text area to
		/// leave room for the button.
		/// </summary>
		private bool m_bClearButtonVisible = false;

		/// <summary>
		/// Pattern that the whole candidate text must match in ReplaceText. An empty pattern
		/// matches every string, which is how InputType.All accepts anything.
		/// </summary>
		private Regex m_Regex = new Regex( "" );

		/// <summary>
		/// Key being handled in OnKeyDown, visible to SetTextOffset during that call so Backspace
		/// can get its own scroll adjustment. It is reset to None afterwards.
		/// </summary>
		private Keys m_CurrentKeyCode = Keys.None;

		/// <summary>
		/// Caret state. Position is a character index from 0 to Text.Length; X, Y and Height are
		/// pixel values computed by UpdateCursor.
		/// </summary>
		private CursorData m_cdCursor;
		private Timer m_tCursorTimer = null;
		private Timer m_tScrollTimer = null;

		/// <summary>
		/// Total text width from the previous SetTextOffset call. The Backspace branch shifts the
		/// offset by how much the width changed since then.
		/// </summary>
		private int m_Old_iTextWidth = 0;
		private int m_Old_iSubWidth = 0;

		/// <summary>
		/// Horizontal scroll in pixels, subtracted from the text's x position. Positive values
		/// scroll text to the left. Negative values push short right- or center-aligned text to the
		/// right: for example, a 40 px text in a 100 px area right-aligned gets -60.
		/// </summary>
		private int m_iTextOffset = 0;

		/// <summary>
		/// Rectangle the text, selection and caret live in. It must be recomputed whenever size,
		/// margins or clear button visibility change.
		/// </summary>
		private Rectangle m_RectDisplayedTextBounds;
		/// <summary>
		/// Band around the caret, running from the middle of the previous character to the middle
		/// of the next. While a drag stays inside it, the caret does not move.
		/// </summary>
		private Rectangle m_RectMoveArea = default( Rectangle );

		private bool m_bIsMouseDown = false;
		private bool m_bIsCursorVisible;

		private ScrollDirection m_sdScroollDirection = ScrollDirection.None;

		private int m_nMaxLength = KDefaultMaxLength;
		/// <summary>
		/// The clear button setting saved when the control is disabled, so it can be restored when
		/// it is enabled again.
		/// </summary>
		private bool m_ClearButtonEnabled = KDefaultClearButtonEnabled;
		private bool m_ClearButtonEnabled_Old = KDefaultClearButtonEnabled;
		private Color m_ClearButtonColor = KDefaultClearButtonColor;
		/// <summary>
		/// Extra pixel added to the clip width and to the left-aligned text rectangle so the last
		/// glyph is not cut off.
		/// </summary>
		private int m_iRightMargin = 1;

		private int m_ImageIndexNormal = KDefaultImageIndexNormal;
		private PngImageList m_PngImageList;
		private int m_ImageIndexPressed = KDefaultImageIndexPressed;

		private Color m_BackColorFocused = KDefaultBackColor;

		#endregion
		#region Private Properties

		/// <summary>
		/// Radius scaled horizontally, for example 8 * 1.5 = 12.
		/// </summary>
		private int ScaledBorderArch
		{
			get
			{
				return (int)( m_ScaleFactor.Width * Radius );
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		///     Constructor.
		/// </summary>
		public RoundTextBox()
		{
			PasswordChar = KDefaultPasswordChar;
			m_ScaleFactor = detectResolution();
			m_nRadius = KDefaultBorderArch;
			m_BorderColor = KDefaultBorderColor;
			m_BorderColorFocused = KDefaultBorderColorFocused;
			m_sShadowText = KDefaultShadowText;
			m_ShadowTextColor = KDefaultShadowTextColor;

			m_ScaleFactor = detectResolution();

			// Listen for edits inside the margins object. The Margins setter moves this
			// subscription when the object is replaced.
			m_Margins.PropertyChanged += m_Margins_PropertyChanged;
			Margins.ScaleFactor = m_ScaleFactor;

			ReadOnly = false;
			BackColor = KDefaultBackColor;
			m_CursorColor = KCursorColor;
			m_SelectionColor = KSelectionColor;

			// Size is set before GetDisplayedTextBounds so the text area is computed from the
			// final dimensions.
			Size = new Size( (int)( KDefaultWidth * m_ScaleFactor.Width ), (int)( KDefaultHeight * m_ScaleFactor.Height ) );
			Text = string.Empty;
			m_RectDisplayedTextBounds = GetDisplayedTextBounds();

			// Shared by DrawBackGround, DrawCursor and DrawClearButton, and released in Dispose.
			m_DrawingHelper = new DrawingHelper();

			m_InputType = InputType.All;
			m_bIsCursorVisible = false;

			// Created disabled. OnGotFocus starts it and OnLostFocus stops it.
			m_tCursorTimer = new Timer();
			m_tCursorTimer.Tick += new EventHandler( tCursorTimer_Tick );
			m_tCursorTimer.Interval = KCursorInterval;
			m_tCursorTimer.Enabled = false;

			// Created disabled. OnMouseMove enables it only when a drag leaves the text area, and
			// OnMouseUp stops it.
			m_tScrollTimer = new Timer();
			m_tScrollTimer.Tick += new EventHandler( Scroll );
			m_tScrollTimer.Interval = KScrollInterval;
			m_tScrollTimer.Enabled = false;

			// Hides the clear button while the control is disabled and restores the previous
			// setting afterwards.
			this.EnabledChanged += new EventHandler( RoundTextBox_EnabledChanged );

			m_Regex = new Regex( "" );
		}

		#endregion

		#region Public Properties

		[Category( "Behavior" )]
		public virtual int MaxLength
		{
			get
			{
				return m_nMaxLength;
			}
			set
			{
				// Lowering the limit below the current length truncates Text. For example,
				// "abcdef" with MaxLength 4 becomes "abcd".
				if ( value != m_nMaxLength )
				{
					m_nMaxLength = value;

					if ( Text.Length > m_nMaxLength )
					{
						Text = Text.Substring( 0, m_nMaxLength );
					}
				}
			}
		}

		/// <summary>
		/// The designer finds ShouldSerializeX/ResetX pairs by name. Here and below they compare
		/// against the defaults to decide what gets written and whether Reset is offered.
		/// </summary>
		protected virtual bool ShouldSerializeMaxLength()
		{
			return ( MaxLength != KDefaultMaxLength );
		}

		protected virtual void ResetMaxLength()
		{
			MaxLength = KDefaultMaxLength;
		}

		[Category( "Appearance" )]
		public virtual PngImageList PngImageList
		{
			get
			{
				return m_PngImageList;
			}
			set
			{
				if ( m_PngImageList != value )
				{
					m_PngImageList = value;
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializePngImageList()
		{
			// The list is written only when it exists and holds at least one image.
			return ( ( m_PngImageList != null ) && ( m_PngImageList.Images.Count > 0 ) );
		}

		protected virtual void ResetPngImageList()
		{
			PngImageList = null;
		}

		[Category( "Appearance" )]
		public virtual int ImageIndexNormal
		{
			get
			{
				return m_ImageIndexNormal;
			}
			set
			{
				if ( m_ImageIndexNormal != value )
				{
					m_ImageIndexNormal = value;

					// The images are only drawn in place of the clear button, so an index change
					// needs no redraw while the button is off.
					if ( m_ClearButtonEnabled )
					{
						RedrawForeground();
					}
				}
			}
		}

		protected virtual bool ShouldSerializeImageIndexNormal()
		{
			return ( ImageIndexNormal != KDefaultImageIndexNormal );
		}

		protected virtual void ResetImageIndexNormal()
		{
			ImageIndexNormal = KDefaultImageIndexNormal;
		}

		[Category( "Appearance" )]
		public virtual int ImageIndexPressed
		{
			get
			{
				return m_ImageIndexPressed;
			}
			set
			{
				if ( m_ImageIndexPressed != value )
				{
					m_ImageIndexPressed = value;

					if ( m_ClearButtonEnabled )
					{
						RedrawForeground();
					}
				}
			}
		}

		protected virtual bool ShouldSerializeImageIndexPressed()
		{
			return ( ImageIndexPressed != KDefaultImageIndexPressed );
		}

		protected virtual void ResetImageIndexPressed()
		{
			ImageIndexPressed = KDefaultImageIndexPressed;
		}

		/// <summary>
		///     Gets or sets the clear button color.
		/// </summary>
		[Category( "Appearance" )]
		public Color ClearButtonColor
		{
			get
			{
				return m_ClearButtonColor;
			}
			set
			{
				if ( m_ClearButtonColor != value )
				{
					m_ClearButtonColor = value;
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializeClearButtonColor()
		{
			return ( ClearButtonColor != KDefaultClearButtonColor );
		}

		protected virtual void ResetClearButtonColor()
		{
			ClearButtonColor = KDefaultClearButtonColor;
		}

		[Category( "Behavior" )]
		public virtual bool ClearButtonEnabled
		{
			get
			{
				return m_ClearButtonEnabled;
			}
			set
			{
				if ( m_ClearButtonEnabled != value )
				{
					m_ClearButtonEnabled = value;
					// Visibility and text bounds change first. Then the scroll offset is refitted
					// to the last selected character, and the caret is re-placed in the resized
					// area.
					UpdateClearButton();
					SetTextOffset( ( SelectionStart + SelectionLength ) - 1 );

					UpdateCursor( m_cdCursor.Position );
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializeClearButtonEnabled()
		{
			return ( ClearButtonEnabled != KDefaultClearButtonEnabled );
		}

		protected virtual void ResetClearButtonEnabled()
		{
			ClearButtonEnabled = KDefaultClearButtonEnabled;
		}

		[Category( "Appearance" )]
		public virtual TextAlignment TextAlign
		{
			get
			{
				return m_TextAlign;
			}
			set
			{
				if ( m_TextAlign != value )
				{
					m_TextAlign = value;
					// Resetting the selection to 0,0 runs SetTextOffset and UpdateCursor under the
					// new alignment.
					Select( 0, 0 );
				}
			}
		}

		protected virtual bool ShouldSerializeTextAlign()
		{
			return ( TextAlign != KDefaultTextAlign );
		}

		protected virtual void ResetTextAlign()
		{
			TextAlign = KDefaultTextAlign;
		}

		/// <summary>
		///     Gets or sets <see cref="Margins" />.
		/// </summary>
		[Category( "Layout" )]
		public Margins Margins
		{
			get
			{
				return m_Margins;
			}
			set
			{
				if ( m_Margins != value )
				{
					// Detach from the old margins object before replacing it, so later edits to
					// that object no longer change this control's layout.
					m_Margins.PropertyChanged -= m_Margins_PropertyChanged;
					m_Margins = value;
					m_Margins.PropertyChanged += m_Margins_PropertyChanged;

					m_RectDisplayedTextBounds = GetDisplayedTextBounds();
					UpdateCursor( m_cdCursor.Position );
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializeMargins()
		{
			// Any side that differs from its default causes the whole Margins value to be written.
			return m_Margins.Left != KDefaultMarginsLeft ||
				   m_Margins.Right != KDefaultMarginsRight ||
				   m_Margins.Top != KDefaultMarginsTop ||
				   m_Margins.Bottom != KDefaultMarginsBottom;
		}

		protected virtual void ResetMargins()
		{
			Margins = new Margins( KDefaultMarginsLeft, KDefaultMarginsTop, KDefaultMarginsRight, KDefaultMarginsBottom );
		}

		[Category( "Behavior" )]
		public bool ReadOnly
		{
			get
			{
				return m_bReadOnly;
			}
			set
			{
				if ( m_bReadOnly != value )
				{
					// Only stored here. While true, OnKeyDown ignores every key, including Ctrl+C
					// and the arrow keys, and OnKeyPress inserts nothing.
					m_bReadOnly = value;
				}
			}
		}

		protected virtual bool ShouldSerializeReadOnly()
		{
			// The default is false, so only a true value is worth writing.
			return ( ReadOnly );
		}

		protected virtual void ResetReadOnly()
		{
			ReadOnly = false;
		}

		[Category( "Behavior" )]
		public InputType InputType
		{
			get
			{
				return m_InputType;
			}
			set
			{
				if ( m_InputType != value )
				{
					m_InputType = value;

					// Each built-in type installs a pattern that also accepts partial input, so a
					// user can type towards a valid number. For example, PositiveWholeNumbers
					// accepts "", "+" and "+12" but rejects "-1". Custom keeps whatever pattern
					// InputRegexString stored before switching. Setting the current value again
					// rebuilds nothing.
					switch ( m_InputType )
					{
						case InputType.Custom:
							{
								break;
							}

						case InputType.PositiveWholeNumbers:
							{
								m_Regex = new Regex( @"^$|^\+?(\d+)?$" );
								break;
							}
						case InputType.NegativeWholeNumbers:
							{
								m_Regex = new Regex( @"^$|^\-(\d+)?$" );
								break;
							}
						case InputType.WholeNumbers:
							{
								m_Regex = new Regex( @"^$|^(\-|\+)?(\d+)?$" );
								break;
							}
						case InputType.DecimalOnly:
							{
								// The decimal separator is taken from the current culture's
								// currency format when the type is set and escaped with a
								// backslash. With "." the pattern accepts "-1.5", "3." and ".",
								// but rejects a second separator.
								m_Regex = new Regex( "^$|^(\\+|\\-)?\\d*\\" + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + "?\\d*$" );
								break;
							}
						default:
							{
								// InputType.All and any other value fall back to the empty
								// pattern, which accepts every text.
								m_Regex = new Regex( "" );
								break;
							}
					}
				}
			}
		}

		protected virtual bool ShouldSerializeInputType()
		{
			return ( InputType != InputType.All );
		}

		protected virtual void ResetInputType()
		{
			InputType = InputType.All;
		}

		[Category( "Behavior" )]
		public string InputRegexString
		{
			get
			{
				// For built-in input types this returns the generated pattern.
				return m_Regex.ToString();
			}
			set
			{
				if ( m_Regex.ToString() != value )
				{
					// The pattern is stored first and the type is then switched to Custom; the
					// Custom case leaves m_Regex untouched, so this order keeps the new pattern.
					// An invalid pattern makes the Regex constructor throw ArgumentException.
					m_Regex = new Regex( value );
					InputType = InputType.Custom;
				}
			}
		}

		protected virtual bool ShouldSerializeInputRegexString()
		{
			// Only custom patterns are written, because built-in ones are regenerated from
			// InputType.
			return InputType == InputType.Custom;
		}

		protected virtual void ResetInputRegexString()
		{
			// Returning to All also replaces the pattern with the empty one.
			InputType = InputType.All;
		}

		[Category( "Appearance" )]
		public int SelectionStart
		{
			get
			{
				return m_nSelectionStart;
			}
			set
			{
				// Both selection properties go through Select, so clamping, scrolling and caret
				// placement happen on every assignment.
				Select( value, SelectionLength );
			}
		}

		[Category( "Appearance" )]
		public int SelectionLength
		{
			get
			{
				return m_nSelectionLength;
			}
			set
			{
				Select( SelectionStart, value );
			}
		}

		/// <summary>
		///     Gets or sets the <see cref="RoundTextBox.Radius" /> of the corners.
		/// </summary>
		[Category( "Appearance" )]
		public int Radius
		{
			get
			{
				return m_nRadius;
			}
			set
			{
				if ( m_nRadius != value )
				{
					m_nRadius = value;

					// Negative radii are stored as 0.
					if ( m_nRadius < 0 )
					{
						m_nRadius = 0;
					}

					RedrawBackground();
				}
			}
		}

		protected virtual bool ShouldSerializeRadius()
		{
			return ( Radius != KDefaultRadius );
		}

		protected virtual void ResetRadius()
		{
			Radius = KDefaultRadius;
		}

		/// <summary>
		///     Gets or sets the border <see cref="Color" />.
		/// </summary>
		[Category( "Appearance" )]
		public Color BorderColor
		{
			get
			{
				return m_BorderColor;
			}
			set
			{
				if ( m_BorderColor != value )
				{
					m_BorderColor = value;
					RedrawBackground();
				}
			}
		}

		protected virtual bool ShouldSerializeBorderColor()
		{
			return ( BorderColor != KDefaultBorderColor );
		}

		protected virtual void ResetBorderColor()
		{
			BorderColor = KDefaultBorderColor;
		}

		/// <summary>
		///     Gets or sets the focused border <see cref="Color" />.
		/// </summary>
		[Category( "Appearance" )]
		public Color BorderColorFocused
		{
			get
			{
				return m_BorderColorFocused;
			}
			set
			{
				if ( m_BorderColorFocused != value )
				{
					m_BorderColorFocused = value;
					RedrawBackground();
				}
			}
		}

		protected virtual bool ShouldSerializeBorderColorFocused()
		{
			return ( BorderColorFocused != KDefaultBorderColorFocused );
		}

		protected virtual void ResetBorderColorFocused()
		{
			BorderColorFocused = KDefaultBorderColorFocused;
		}

		/// <summary>
		///     Gets or sets the foreground <see cref="Color" />.
		/// </summary>
		[Category( "Appearance" )]
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				if ( base.ForeColor != value )
				{
					base.ForeColor = value;
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializeForeColor()
		{
			return ForeColor != KDefaultForeColor;
		}

		protected virtual void ResetForeColor()
		{
			ForeColor = KDefaultForeColor;
		}

		/// <summary>
		///     Gets or sets the background <see cref="Color" />.
		/// </summary>
		[Category( "Appearance" )]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				if ( base.BackColor != value )
				{
					base.BackColor = value;
					RedrawBackground();
				}
			}
		}

		protected virtual bool ShouldSerializeBackColor()
		{
			return BackColor != KDefaultBackColor;
		}

		protected virtual void ResetBackColor()
		{
			BackColor = KDefaultBackColor;
		}

		/// <summary>
		///     Gets or sets the focused background <see cref="Color" />.
		/// </summary>
		[Category( "Appearance" )]
		public Color BackColorFocused
		{
			get
			{
				return m_BackColorFocused;
			}
			set
			{
				if ( m_BackColorFocused != value )
				{
					m_BackColorFocused = value;
					RedrawBackground();
				}
			}
		}

		protected virtual bool ShouldSerializeBackColorFocused()
		{
			return BackColorFocused != KDefaultBackColor;
		}

		protected virtual void ResetBackColorFocused()
		{
			BackColorFocused = KDefaultBackColor;
		}

		/// <summary>
		/// After the base raises TextChanged, clear button visibility and text bounds are
		/// refreshed, and the selection is clamped to the new length.
		/// </summary>
		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );

			if ( m_ClearButtonEnabled )
			{
				UpdateClearButton();
			}

			fitSelection();
			RedrawForeground();
		}

		private void UpdateClearButton()
		{
			// The button shows only when enabled and there is text to clear. Its visibility
			// changes the text area width, hence the recomputed bounds.
			if ( m_ClearButtonEnabled && ( Text != null ) && ( Text != string.Empty ) )
			{
				m_bClearButtonVisible = true;
			}
			else
			{
				m_bClearButtonVisible = false;
			}

			m_RectDisplayedTextBounds = GetDisplayedTextBounds();
		}

		/// <summary>
		/// Runs when a single margin value changes inside the current Margins object.
		/// </summary>
		private void m_Margins_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			m_RectDisplayedTextBounds = GetDisplayedTextBounds();
			UpdateCursor( m_cdCursor.Position );
			RedrawForeground();
		}

		[Category( "Behavior" )]
		public string ShadowText
		{
			get
			{
				return m_sShadowText;
			}
			set
			{
				if ( !m_sShadowText.Equals( value ) )
				{
					m_sShadowText = value;

					// Shadow text is only painted while Text is empty, so otherwise no repaint is
					// needed.
					if ( ( Text == null ) || ( Text == string.Empty ) )
					{
						RedrawForeground();
					}
				}
			}
		}

		protected virtual bool ShouldSerializeShadowText()
		{
			return ( m_sShadowText != KDefaultShadowText );
		}

		protected virtual void ResetShadowText()
		{
			ShadowText = KDefaultShadowText;
		}

		[Category( "Appearance" )]
		public Color ShadowTextColor
		{
			get
			{
				return m_ShadowTextColor;
			}
			set
			{
				if ( !m_ShadowTextColor.Equals( value ) )
				{
					m_ShadowTextColor = value;

					if ( ( Text == null ) || ( Text == string.Empty ) )
					{
						RedrawForeground();
					}
				}
			}
		}

		protected virtual bool ShouldSerializeShadowTextColor()
		{
			return ( ShadowTextColor != KDefaultShadowTextColor );
		}

		protected virtual void ResetShadowTextColor()
		{
			ShadowTextColor = KDefaultShadowTextColor;
		}

		[Category( "Appearance" )]
		public Color CursorColor
		{
			get
			{
				return m_CursorColor;
			}
			set
			{
				if ( !m_CursorColor.Equals( value ) )
				{
					m_CursorColor = value;
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializeCursorColor()
		{
			return ( CursorColor != KCursorColor );
		}

		protected virtual void ResetCursorColor()
		{
			CursorColor = KCursorColor;
		}

		[Category( "Appearance" )]
		public Color SelectionColor
		{
			get
			{
				return m_SelectionColor;
			}
			set
			{
				if ( !m_SelectionColor.Equals( value ) )
				{
					m_SelectionColor = value;
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializeSelectionColor()
		{
			return ( SelectionColor != KSelectionColor );
		}

		protected virtual void ResetSelectionColor()
		{
			SelectionColor = KSelectionColor;
		}

		[Category( "Behavior" )]
		public char PasswordChar
		{
			get
			{
				return m_cPasswordCharacter;
			}
			set
			{
				if ( m_cPasswordCharacter != value )
				{
					m_cPasswordCharacter = value;
					// Masking changes glyph widths, so the scroll offset is recomputed for the
					// caret's character.
					SetTextOffset( m_cdCursor.Position );
					RedrawForeground();
				}
			}
		}

		protected virtual bool ShouldSerializePasswordChar()
		{
			return ( PasswordChar != KDefaultPasswordChar );
		}

		protected virtual void ResetPasswordChar()
		{
			PasswordChar = KDefaultPasswordChar;
		}

		public string SelectedText
		{
			get
			{
				if ( Text == null )
				{
					return string.Empty;
				}

				// Returns the real characters even when PasswordChar masks the display.
				return Text.Substring( SelectionStart, SelectionLength );
			}
		}

		#endregion

		#region Public Methods

		protected virtual void ResetSize()
		{
			Size = new Size( (int)( KDefaultWidth * m_ScaleFactor.Width ), (int)( KDefaultHeight * m_ScaleFactor.Height ) );
		}

		public void Select( int aStart, int aLength )
		{
			// Order matters. selectText clamps the range, SetTextOffset scrolls so the last
			// selected character is visible, and UpdateCursor places the caret at the selection
			// end. For example, Select(2, 3) on "abcdefg" selects "cde", scrolls for index 4, and
			// puts the caret at 5.
			selectText( aStart, aLength );
			SetTextOffset( ( SelectionStart + SelectionLength ) - 1 );
			UpdateCursor( SelectionStart + SelectionLength );
			RedrawForeground();
		}

		public void SelectAll()
		{
			if ( Text == null )
			{
				selectText( 0, 0 );
			}
			else
			{
				// Scrolling to index 0 first resets the offset of overflowing text. The second
				// call then scrolls right just far enough to show the last character.
				SetTextOffset( 0 );
				SetTextOffset( Text.Length - 1 );
				selectText( 0, Text.Length );
				UpdateCursor( Text.Length );
			}

			RedrawForeground();
		}

		protected virtual Rectangle GetDisplayedTextBounds()
		{
			// The text area is the control minus the margins. With the clear button shown, the
			// right inset becomes margin + button width + margin. For example, 160 x 23 with
			// default margins and a 15 px button gives 6 + 15 + 6 = 27, so the rectangle is (6, 2,
			// 127, 19).
			int nRightMargin = Margins.Right;

			if ( m_bClearButtonVisible )
			{
				Rectangle rectClearButton = GetClearButtonRectangle();
				nRightMargin += rectClearButton.Width + Margins.Right;
			}

			return new Rectangle( Margins.Left, Margins.Top, Width - Margins.Left - nRightMargin,
								Height - Margins.Top - Margins.Bottom );
		}

		#endregion

		#region Protected Methods

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );

			m_bIsMouseDown = true;
			// Taking focus starts the caret timer through OnGotFocus and routes later keys to this
			// control.
			Focus();

			var pPoint = new Point( e.X, e.Y );

			if ( m_RectDisplayedTextBounds.Contains( pPoint ) )
			{
				int newSelectionLength = GetCursorPosition( pPoint );

				// A click at or left of the caret scrolls to the clicked character. A click to the
				// right scrolls to the character before it, keeping the character left of the new
				// caret visible.
				if ( newSelectionLength <= m_cdCursor.Position )
				{
					SetTextOffset( newSelectionLength );
				}
				else
				{
					SetTextOffset( newSelectionLength - 1 );
				}

				// The move area is computed for the click position before Select, so OnMouseMove
				// can compare later drag points against it.
				m_RectMoveArea = GetMoveArea( newSelectionLength );
				m_bIsCursorVisible = true;

				Select( newSelectionLength, 0 );
			}
			else
			{
				// Clicks outside the text area only matter on the clear button. Pressing it just
				// marks it down and repaints, and the text is cleared on release.
				if ( m_bClearButtonVisible )
				{
					if ( GetClearButtonRectangle().Contains( e.X, e.Y ) )
					{
						m_bClearButtonDown = true;
						RedrawForeground();
					}
				}
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			// Only drags with the button held are handled.
			if ( !m_bIsMouseDown || ( Text == null ) )
			{
				return;
			}

			// Past either edge of the text area, movement is handed to the scroll timer, which
			// extends the selection one character per tick via Scroll.
			if ( e.X >= m_RectDisplayedTextBounds.Right )
			{
				m_sdScroollDirection = ScrollDirection.Right;
				m_tScrollTimer.Enabled = true;
				return;
			}

			if ( e.X < m_RectDisplayedTextBounds.Left )
			{
				m_sdScroollDirection = ScrollDirection.Left;
				m_tScrollTimer.Enabled = true;
				return;
			}

			//Stop scrolling if it's running
			m_sdScroollDirection = ScrollDirection.None;
			m_tScrollTimer.Enabled = false;

			var pPoint = new Point( e.X, e.Y );

			// Nothing changes while the pointer stays within the band around the caret.
			if ( ( pPoint.X < m_RectMoveArea.X ) || ( pPoint.X > m_RectMoveArea.Right ) )
			{
				if ( pPoint.X > m_RectMoveArea.Right )
				{
					// Each step moves the caret one character right. If the caret is at the
					// selection end, the selection grows; if it is at the start, the selection
					// shrinks from the left. The loop stops once the pointer is back inside the
					// recomputed move area or the caret reaches the end of the text.
					while ( ( pPoint.X > m_RectMoveArea.Right ) && ( pPoint.X > m_RectDisplayedTextBounds.X ) && ( pPoint.X < m_RectDisplayedTextBounds.Right ) &&
							( m_cdCursor.Position < Text.Length ) && ( m_cdCursor.Position >= 0 ) )
					{
						if ( m_cdCursor.Position == ( SelectionStart + SelectionLength ) )
						{
							UpdateCursor( SelectionStart + SelectionLength + 1 );
							selectText( SelectionStart, SelectionLength + 1 );
						}
						else
						{
							UpdateCursor( SelectionStart + 1 );
							selectText( SelectionStart + 1, SelectionLength - 1 );
						}

						m_RectMoveArea = GetMoveArea( m_cdCursor.Position );
					}
				}

				if ( pPoint.X < m_RectMoveArea.Left )
				{
					// Mirror of the loop above for leftward drags: grow from the start, or shrink
					// from the end, one character per step.
					while ( ( pPoint.X < m_RectMoveArea.Left ) && ( pPoint.X > m_RectDisplayedTextBounds.X ) &&
							( pPoint.X < m_RectDisplayedTextBounds.Right ) && ( m_cdCursor.Position <= Text.Length ) && ( m_cdCursor.Position > 0 ) )
					{
						if ( m_cdCursor.Position == SelectionStart )
						{
							UpdateCursor( SelectionStart - 1 );
							selectText( SelectionStart - 1, SelectionLength + 1 );
						}
						else
						{
							UpdateCursor( ( SelectionStart + SelectionLength ) - 1 );
							selectText( SelectionStart, SelectionLength - 1 );
						}

						m_RectMoveArea = GetMoveArea( m_cdCursor.Position );
					}
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );

			if ( m_bClearButtonDown )
			{
				// Clearing needs both press and release on the visible button. A ClearClick
				// handler can set Cancel to keep the text.
				if ( GetClearButtonRectangle().Contains( e.X, e.Y ) && m_bClearButtonVisible )
				{
					var ceCancelArgs = new CancelEventArgs();

					OnClearClick( ceCancelArgs );

					if ( !ceCancelArgs.Cancel && Text != string.Empty )
					{
						Text = string.Empty;
					}
				}
			}

			// Drag and press state are reset on every release, wherever it happens.
			m_bClearButtonDown = false;
			m_tScrollTimer.Enabled = false;
			m_bIsMouseDown = false;
		}

		protected override void DrawBackGround( Graphics gxBack )
		{
			// The outer rectangle is shrunk by the scaled border width so the stroke stays inside
			// the control. At scale 1, a 160 x 23 control gives 159 x 22.
			var rclOuter = new Rectangle( 0, 0, Width - (int)( KBorderWidth * m_ScaleFactor.Height ), Height - (int)( KBorderWidth * m_ScaleFactor.Height ) );

			var ikColor = new InkColor();

			if ( Focused )
			{
				ikColor.Color1 = m_BackColorFocused;
			}
			else
			{
				ikColor.Color1 = base.BackColor;
			}

			ikColor.Color2 = Color.Empty;
			ikColor.Color3 = Color.Empty;
			ikColor.Color4 = ikColor.Color1;

			if ( Environment.OSVersion.Platform == PlatformID.WinCE )
			{
				m_DrawingHelper.SetSmoothingMode( SmoothingMode.SmoothingModeAntiAlias );
			}
			else
			{
				m_DrawingHelper.SetSmoothingMode( SmoothingMode.SmoothingModeDefault );
			}

			// The border colour follows focus, in the same way the fill colour does above.
			var clrBorderColor = Focused ? m_BorderColorFocused : m_BorderColor;

			m_DrawingHelper.FillRoundedRect( gxBack, rclOuter, Radius, ikColor, clrBorderColor, KBorderWidth * m_ScaleFactor.Height,
											GradientFillDirection.TopToBottom );
		}

		protected override void Draw( Graphics gxOff )
		{
			// The clear button is painted before the clip is applied, because it lies outside the
			// text area.
			if ( m_bClearButtonVisible )
			{
				Rectangle rectClearButton = GetClearButtonRectangle();
				DrawClearButton( gxOff, rectClearButton );
				m_bClearButtonVisible = true;
			}

			var rectClip = new Rectangle( m_RectDisplayedTextBounds.X, m_RectDisplayedTextBounds.Y, m_RectDisplayedTextBounds.Width, m_RectDisplayedTextBounds.Height );

			// The clip is widened by m_iRightMargin so the last glyph of left-aligned text is not
			// cut.
			rectClip.Width = rectClip.Width + m_iRightMargin;

			using ( var region = new Region( rectClip ) )
			{
				gxOff.Clip = region;

				if ( ( Text == null ) || ( Text == string.Empty ) )
				{
					// Shadow text is shown only while the control is empty and unfocused.
					if ( !Focused )
					{
						int xOffset = 0;
						if ( m_TextAlign == TextAlignment.Right )
						{
							// A negative offset pushes the shadow text right. For an area of 127
							// and a text width of 100, right alignment gives -27, and center gives
							// -27 / 2 = -13 through integer division.
							xOffset = -m_RectDisplayedTextBounds.Width + (int)Math.Ceiling( gxOff.MeasureString( ShadowText, Font ).Width );
						}
						else if ( m_TextAlign == TextAlignment.Center )
						{
							xOffset = -m_RectDisplayedTextBounds.Width + (int)Math.Ceiling( gxOff.MeasureString( ShadowText, Font ).Width );
							xOffset /= 2;
						}
						DrawText( gxOff, ShadowText, xOffset, m_RectDisplayedTextBounds, ShadowTextColor, Font );
					}
				}
				else
				{
					// The highlight is painted before the text so the characters stay on top. It
					// is shown only while focused.
					if ( ( SelectionLength != 0 ) && Focused )
					{
						DrawSelectedRectangle( gxOff, m_iTextOffset, m_RectDisplayedTextBounds );
					}

					string sText = GetDisplayedText();
					DrawText( gxOff, sText, m_iTextOffset, m_RectDisplayedTextBounds, ForeColor, Font );
				}

				gxOff.ResetClip();
			}

			// The caret is drawn after the clip is reset, so a caret at Left - 1 is still visible.
			DrawCursor( gxOff );
		}

		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus( e );

			// Only the border colours are compared when deciding whether to repaint the
			// background.
			if ( !BorderColor.Equals( BorderColorFocused ) )
			{
				RedrawBackground();
			}

			if ( m_tCursorTimer != null )
			{
				m_tCursorTimer.Enabled = true;
			}
		}

		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus( e );

			if ( !BorderColor.Equals( BorderColorFocused ) )
			{
				RedrawBackground();
			}

			if ( m_tCursorTimer != null )
			{
				// Losing focus hides the caret at once instead of waiting for the next tick.
				m_tCursorTimer.Enabled = false;
				m_bIsCursorVisible = false;
				RedrawForeground();
			}
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );

			// The text area depends on Width and Height, so it and the caret position are
			// recomputed on every resize.
			m_RectDisplayedTextBounds = GetDisplayedTextBounds();
			UpdateCursor( m_cdCursor.Position );
		}

		/// <summary>
		///     Raises the <see cref="Control.KeyDown" /> event.
		/// </summary>
		/// <param name="e">KeyEventArgs containing event data.</param>
		/// <exclude/>        
		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );

			if ( e.Handled )
			{
				return;
			}

			if ( !ReadOnly )
			{
				// Recorded so SetTextOffset, called during this handler, can recognise Backspace.
				m_CurrentKeyCode = e.KeyCode;

				// Clipboard shortcuts are checked before Shift+arrow selection, and those before
				// the plain keys.
				if ( ( e.Control && ( e.KeyCode == Keys.V ) ) )
				{
					Paste();
					e.Handled = true;
				}
				else
				{
					if ( ( e.Control && ( e.KeyCode == Keys.C ) ) )
					{
						Copy();
						e.Handled = true;
					}
					else
					{
						if ( ( e.Control && ( e.KeyCode == Keys.X ) ) )
						{
							Cut();
							e.Handled = true;
						}
						else
						{
							if ( ( e.Shift && ( e.KeyCode == Keys.Left ) ) )
							{
								LeftShift();
								e.Handled = true;
							}
							else
							{
								if ( ( e.Shift && ( e.KeyCode == Keys.Right ) ) )
								{
									RightShift();
									e.Handled = true;
								}
								else
								{
									switch ( e.KeyCode )
									{
										case Keys.Back:
											{
												BackSpace();
												e.Handled = true;
												break;
											}
										case Keys.Enter:
											{
												// Enter only raises EnterPressed and leaves Handled
												// unchanged.
												OnEnterPressed( new EventArgs() );
												break;
											}
										case Keys.Delete:
											{
												Delete();
												e.Handled = true;
												break;
											}
										case Keys.Left:
											{
												LeftArrow();
												e.Handled = true;
												break;
											}
										case Keys.Right:
											{
												RightArrow();
												e.Handled = true;
												break;
											}
										case Keys.Home:
											{
												// Home, End, PageUp and PageDown receive the event
												// so Shift can extend the selection.
												Home( e );
												break;
											}
										case Keys.End:
											{
												End( e );
												break;
											}
										case Keys.PageUp:
											{
												PageUp( e );
												break;
											}
										case Keys.PageDown:
											{
												PageDown( e );
												break;
											}
										default:
											{
												// Setting Handled on KeyEventArgs does not suppress
												// the following KeyPress, so typed characters still
												// reach OnKeyPress.
												e.Handled = true;
												break;
											}
									}
								}
							}
						}
					}
				}

				m_CurrentKeyCode = Keys.None;
			}
		}

		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			base.OnKeyPress( e );

			// Control characters such as backspace and enter are already handled in OnKeyDown.
			// Printable characters replace the current selection, or are inserted at the caret
			// when the selection is empty.
			if ( ( !e.Handled ) && ( isPrintable( e.KeyChar ) ) )
			{
				if ( !ReadOnly )
				{
					ReplaceText( SelectionStart, SelectionLength, e.KeyChar.ToString() );
				}
			}
		}

		protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
		{
			base.ScaleControl( factor, specified );
			// The factor received here replaces the DPI-based one used for the border, caret and
			// clear-button widths.
			m_ScaleFactor = factor;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			// Each field is set to null after disposal, so a second Dispose call skips it.
			if ( m_DrawingHelper != null )
			{
				m_DrawingHelper.Dispose();
				m_DrawingHelper = null;
			}

			if ( m_tCursorTimer != null )
			{
				m_tCursorTimer.Dispose();
				m_tCursorTimer = null;
			}

			if ( m_tScrollTimer != null )
			{
				m_tScrollTimer.Dispose();
				m_tScrollTimer = null;
			}
		}

		protected virtual void OnEnterPressed( EventArgs e )
		{
			if ( EnterPressed != null )
			{
				EnterPressed( this, e );
			}
		}

		protected virtual void OnClearClick( CancelEventArgs e )
		{
			if ( ClearClick != null )
			{
				ClearClick( this, e );
			}
		}

		private SizeF detectResolution()
		{
			// 96 is the baseline DPI. For example, auto-scale dimensions of 120 give a factor of
			// 1.25.
			return new SizeF( CurrentAutoScaleDimensions.Width / 96f, CurrentAutoScaleDimensions.Height / 96f );
		}

		private void SetTextOffset( int aCharIndex )
		{
			// With no text, left alignment scrolls to 0. Other alignments use minus the area
			// width, which puts the zero-width text at the right edge.
			if ( ( Text == null ) || ( Text == string.Empty ) )
			{
				if ( m_TextAlign == TextAlignment.Left )
				{
					m_iTextOffset = 0;
				}
				else
				{
					m_iTextOffset = -m_RectDisplayedTextBounds.Width;
				}

				return;
			}

			int iOffsetIndex;

			// The index is clamped into 0..Text.Length - 1 so it always names an existing
			// character. Callers may pass -1 or Text.Length.
			if ( aCharIndex <= 0 )
			{
				iOffsetIndex = 0;
			}
			else if ( aCharIndex > ( Text.Length - 1 ) )
			{
				iOffsetIndex = Text.Length - 1;
			}
			else
			{
				iOffsetIndex = aCharIndex;
			}

			string sText = GetDisplayedText();

			int iSubWidth;
			int iCharWidth;
			int iTextWidth;

			using ( Graphics aGr = CreateGraphics() )
			{
				// Three widths drive the cases below: the text before the character (iSubWidth),
				// the character itself (iCharWidth), and the whole displayed text (iTextWidth).
				// All are rounded up.
				SizeF sSize = aGr.MeasureString( sText.Substring( 0, iOffsetIndex ), Font );
				iSubWidth = (int)Math.Ceiling( (float)sSize.Width );

				SizeF sizeF = aGr.MeasureString( Convert.ToString( sText[ iOffsetIndex ], CultureInfo.CurrentCulture ), Font );
				iCharWidth = (int)Math.Ceiling( (float)sizeF.Width );
				iTextWidth = (int)Math.Ceiling( (float)aGr.MeasureString( sText, Font ).Width );
			}

			// Scrolling to the first character of overflowing text always returns to offset 0.
			if ( ( iOffsetIndex == 0 ) && ( iTextWidth > m_RectDisplayedTextBounds.Width ) )
			{
				m_iTextOffset = 0;
			}
			else if ( iSubWidth < m_iTextOffset )
			{
				if ( m_TextAlign == TextAlignment.Right )
				{
					if ( iSubWidth + iCharWidth < ( m_iTextOffset + m_RectDisplayedTextBounds.Width ) )
					{
						m_iTextOffset = iSubWidth;
					}
					else
					{
						m_iTextOffset = -m_RectDisplayedTextBounds.Width + iTextWidth;
					}
				}
				else if ( m_TextAlign == TextAlignment.Center )
				{
					m_iTextOffset = iSubWidth;
				}
				else
				{
					m_iTextOffset = iSubWidth;
				}
			}
			else if ( m_TextAlign == TextAlignment.Right )
			{
				// Right alignment. Short text is pinned to the right edge: an area of 127 and text
				// of 50 give -77. Otherwise the view scrolls right when the character passes the
				// right edge, resets a negative offset once the text overflows, and closes any gap
				// on the right. On Backspace, it shifts by the width change so the text stays
				// against the right edge.
				if ( iTextWidth < m_RectDisplayedTextBounds.Width )
				{
					m_iTextOffset = -m_RectDisplayedTextBounds.Width + iTextWidth;
				}
				else if ( ( iSubWidth + iCharWidth ) > ( m_iTextOffset + m_RectDisplayedTextBounds.Width ) )
				{
					m_iTextOffset = ( iSubWidth + iCharWidth ) - m_RectDisplayedTextBounds.Width;
				}
				else if ( ( m_iTextOffset < 0 ) && ( iTextWidth >= m_RectDisplayedTextBounds.Width ) )
				{
					m_iTextOffset = 0;
				}
				else if ( ( iTextWidth - m_iTextOffset ) < m_RectDisplayedTextBounds.Width )
				{
					m_iTextOffset = iTextWidth - m_RectDisplayedTextBounds.Width;
				}
				else if ( ( m_CurrentKeyCode == Keys.Back ) && ( ( iTextWidth - m_iTextOffset ) <= m_RectDisplayedTextBounds.Width ) )
				{
					m_iTextOffset += -m_Old_iTextWidth + iTextWidth;
				}
			}
			else if ( m_TextAlign == TextAlignment.Center )
			{
				// Center alignment follows the same steps as right alignment, except short text
				// gets half the gap. For example, (-127 + 50) / 2 = -38.
				if ( iTextWidth < m_RectDisplayedTextBounds.Width )
				{
					m_iTextOffset = -m_RectDisplayedTextBounds.Width + iTextWidth;
					m_iTextOffset /= 2;
				}
				else if ( ( iSubWidth + iCharWidth ) > ( m_iTextOffset + m_RectDisplayedTextBounds.Width ) )
				{
					m_iTextOffset = ( iSubWidth + iCharWidth ) - m_RectDisplayedTextBounds.Width;
				}
				else if ( ( m_iTextOffset < 0 ) && ( iTextWidth >= m_RectDisplayedTextBounds.Width ) )
				{
					m_iTextOffset = 0;
				}
				else if ( ( iTextWidth - m_iTextOffset ) < m_RectDisplayedTextBounds.Width )
				{
					m_iTextOffset = iTextWidth - m_RectDisplayedTextBounds.Width;
				}
				else if ( ( m_CurrentKeyCode == Keys.Back ) && ( ( iTextWidth - m_iTextOffset ) <= m_RectDisplayedTextBounds.Width ) )
				{
					m_iTextOffset += -m_Old_iTextWidth + iTextWidth;
				}
			}
			else if ( ( iSubWidth + iCharWidth ) > ( m_iTextOffset + m_RectDisplayedTextBounds.Width ) )
			{
				m_iTextOffset = ( iSubWidth + iCharWidth ) - m_RectDisplayedTextBounds.Width;
			}
			else if ( m_iTextOffset < 0 )
			{
				m_iTextOffset = iSubWidth;
			}

			// Remembered for the next Backspace adjustment.
			m_Old_iTextWidth = iTextWidth;
			m_Old_iSubWidth = iSubWidth;
		}

		private void selectText( int aStart, int aLength )
		{
			if ( Text == null )
			{
				m_nSelectionStart = 0;
				m_nSelectionLength = 0;
			}
			else
			{
				// Start is clamped into 0..Text.Length and the length is cut to end at
				// Text.Length. For example, selectText(5, 2) on "abc" gives start 3, length 0.
				if ( aStart > Text.Length )
				{
					m_nSelectionStart = Text.Length;
				}
				else if ( aStart < 0 )
				{
					m_nSelectionStart = 0;
				}
				else
				{
					m_nSelectionStart = aStart;
				}

				if ( ( SelectionStart + aLength ) >= Text.Length )
				{
					m_nSelectionLength = Text.Length - SelectionStart;
				}
				else
				{
					m_nSelectionLength = aLength;
				}
			}

			RedrawForeground();
		}

		private void DrawText( Graphics aGr, string aText, int aOffset, Rectangle aBounds, Color aColor, Font aFont )
		{
			int iControlWidth;

			var aFormat = new StringFormat();

			// Near alignment is always used; right and center alignment come entirely from the
			// offset.
			aFormat.Alignment = StringAlignment.Near;
			aFormat.LineAlignment = StringAlignment.Center;
			iControlWidth = (int)Math.Ceiling( (float)aGr.MeasureString( aText, Font ).Width );

			int nTextWidth = iControlWidth;

			// For left alignment the rectangle starts at Left - offset, so its width includes the
			// offset to reach back past the visible area.
			if ( m_TextAlign == TextAlignment.Left )
			{
				nTextWidth = aOffset + iControlWidth + m_iRightMargin;
			}

			var rect = new Rectangle( aBounds.Left - aOffset, aBounds.Top, nTextWidth, aBounds.Height );
			using ( var aBrush = new SolidBrush( aColor ) )
			{
				// Draw string to screen.
				aGr.DrawString( aText, aFont, aBrush, rect, aFormat );
			}

			if ( aFormat != null )
			{
				aFormat.Dispose();
				aFormat = null;
			}
		}

		/// <summary>
		/// The result has the same length as the text, so character indices still line up with Text
		/// when measuring.
		/// </summary>
		private string ConvertToPasswordChar( string aText, char aPasswordChar )
		{
			var aArray = new Char[ aText.Length ];

			for ( int iChar = 0; iChar < aArray.Length; iChar++ )
			{
				aArray[ iChar ] = aPasswordChar;
			}

			return new String( aArray );
		}

		private void DrawSelectedRectangle( Graphics aGr, int aOffset, Rectangle aBounds )
		{
			// A transparent selection colour skips the highlight entirely.
			if ( Color.Transparent.Equals( m_SelectionColor ) )
			{
				return;
			}

			float fRectangleStart;
			SizeF sSize;

			string sText = GetDisplayedText();

			// Positions are measured on the displayed text, so masked characters are highlighted
			// at their masked widths. The rectangle is vertically centred and widened by a pixel
			// on the left.
			fRectangleStart = aGr.MeasureString( sText.Substring( 0, SelectionStart ), Font ).Width;

			sSize = aGr.MeasureString( sText.Substring( SelectionStart, SelectionLength ), Font );

			var rect = new Rectangle( aBounds.Left - aOffset + (int)fRectangleStart - 1, aBounds.Top + ( aBounds.Height / 2 ) - (int)( sSize.Height / 2 ),
									(int)sSize.Width + 1, (int)Math.Ceiling( sSize.Height ) );
			using ( var aBrush = new SolidBrush( m_SelectionColor ) )
			{
				aGr.FillRectangle( aBrush, rect );
			}
		}

		private void DrawCursor( Graphics aGr )
		{
			// A transparent caret colour means no caret is drawn.
			if ( Color.Transparent.Equals( m_CursorColor ) )
			{
				return;
			}

			if ( m_bIsCursorVisible )
			{
				m_DrawingHelper.SetSmoothingMode( SmoothingMode.SmoothingModeNone );
				m_DrawingHelper.DrawLine( aGr, m_CursorColor, m_cdCursor.X, m_cdCursor.Y, m_cdCursor.X, m_cdCursor.Y + m_cdCursor.Height, m_ScaleFactor.Width * KCursorWidth );
			}
		}

		private void UpdateCursor( int aPosition )
		{
			// Out-of-range positions are clamped and the method returns early, leaving X, Y and
			// Height as they were.
			if ( aPosition < 0 )
			{
				m_cdCursor.Position = 0;
				return;
			}
			if ( ( Text != null ) && ( aPosition > Text.Length ) )
			{
				m_cdCursor.Position = Text.Length;
				return;
			}

			m_cdCursor.Position = aPosition;

			using ( Graphics aGr = CreateGraphics() )
			{
				// The height comes from measuring KMaxStringHeight, and the caret is then centred
				// vertically in the text area.
				m_cdCursor.Height = (int)aGr.MeasureString( KMaxStringHeight, Font ).Height;
				m_cdCursor.Y = m_RectDisplayedTextBounds.Top + ( m_RectDisplayedTextBounds.Height / 2 ) - ( m_cdCursor.Height / 2 );

				string sText;
				SizeF sSize;

				if ( ( Text != string.Empty ) && ( Text != null ) && ( aPosition != 0 ) )
				{
					sText = GetDisplayedText();
					sSize = aGr.MeasureString( sText.Substring( 0, aPosition ), Font );
					// Caret x is the text area's left edge plus the width of the text before the
					// caret, minus the scroll offset, less one pixel.
					m_cdCursor.X = m_RectDisplayedTextBounds.Left + (int)sSize.Width - m_iTextOffset - 1;
				}

				else if ( ( Text != string.Empty ) && ( Text != null ) && ( aPosition == 0 ) && ( m_TextAlign == TextAlignment.Right ) )
				{
					sText = GetDisplayedText();
					sSize = aGr.MeasureString( sText, Font );

					if ( (int)sSize.Width > m_RectDisplayedTextBounds.Width )
					{
						m_cdCursor.X = m_RectDisplayedTextBounds.Left - 1;
					}
					else
					{
						m_cdCursor.X = m_RectDisplayedTextBounds.Left + m_RectDisplayedTextBounds.Width - (int)sSize.Width - 1;
					}
				}
				else if ( ( Text != string.Empty ) && ( Text != null ) && ( aPosition == 0 ) && ( m_TextAlign == TextAlignment.Center ) )
				{
					sText = GetDisplayedText();
					sSize = aGr.MeasureString( sText, Font );

					if ( (int)sSize.Width > m_RectDisplayedTextBounds.Width )
					{
						m_cdCursor.X = m_RectDisplayedTextBounds.Left - 1;
					}
					else
					{
						m_cdCursor.X = m_RectDisplayedTextBounds.Left + (int)Math.Round( (float)( ( m_RectDisplayedTextBounds.Width - sSize.Width ) / 2 ) ) - 1;
					}
				}
				else if ( m_TextAlign == TextAlignment.Left )
				{
					m_cdCursor.X = m_RectDisplayedTextBounds.Left - 1;
				}
				else if ( m_TextAlign == TextAlignment.Center )
				{
					m_cdCursor.X = ( m_RectDisplayedTextBounds.Left - 1 ) + ( m_RectDisplayedTextBounds.Width / 2 );
				}
				else
				{
					m_cdCursor.X = m_RectDisplayedTextBounds.Right;
				}

				// The caret is never placed left of the text area.
				if ( m_cdCursor.X < m_RectDisplayedTextBounds.Left - 1 )
				{
					m_cdCursor.X = m_RectDisplayedTextBounds.Left - 1;
				}
			}
		}

		private void tCursorTimer_Tick( object sender, EventArgs e )
		{
			if ( Color.Transparent.Equals( m_CursorColor ) )
			{
				return;
			}

			// Each tick flips visibility, producing the blink.
			m_bIsCursorVisible = !m_bIsCursorVisible;
			RedrawForeground();
		}

		private void Scroll( object sender, EventArgs e )
		{
			// Called by the scroll timer during a drag outside the text area. ScrollDirection.None
			// does nothing.
			switch ( m_sdScroollDirection )
			{
				case ScrollDirection.Left:
					{
						ScrollLeft();
						break;
					}

				case ScrollDirection.Right:
					{
						ScrollRight();
						break;
					}
			}
		}

		private void ScrollRight()
		{
			if ( m_cdCursor.Position > 0 )
			{
				// Scroll to the caret's character, then move the caret one step right and grow the
				// selection to match.
				SetTextOffset( m_cdCursor.Position );
				UpdateCursor( m_cdCursor.Position + 1 );
				selectText( SelectionStart, SelectionLength + 1 );

				m_RectMoveArea = GetMoveArea( m_cdCursor.Position );
				RedrawForeground();
			}
		}

		private void ScrollLeft()
		{
			if ( m_cdCursor.Position > 0 )
			{
				// Scroll to the character before the caret, move the caret left, and grow the
				// selection by one at its start.
				SetTextOffset( m_cdCursor.Position - 1 );
				UpdateCursor( m_cdCursor.Position - 1 );
				selectText( SelectionStart - 1, SelectionLength + 1 );

				m_RectMoveArea = GetMoveArea( m_cdCursor.Position );
				RedrawForeground();
			}
		}

		private void RightArrow()
		{
			// With a selection, Right collapses to its end. Otherwise it moves one character
			// right. Either way the selection ends empty at the caret.
			if ( SelectionLength > 0 )
			{
				SetTextOffset( ( SelectionStart + SelectionLength ) - 1 );
				UpdateCursor( SelectionStart + SelectionLength );
			}
			else
			{
				SetTextOffset( m_cdCursor.Position );
				UpdateCursor( m_cdCursor.Position + 1 );
			}

			selectText( m_cdCursor.Position, 0 );
			Invalidate();
		}

		private void RightShift()
		{
			// If the caret sits at the start of a selection, Shift+Right shrinks the selection
			// from the left. Otherwise it grows the selection at the right end.
			if ( ( m_cdCursor.Position == SelectionStart ) && ( SelectionLength > 0 ) )
			{
				selectText( SelectionStart + 1, SelectionLength - 1 );
				SetTextOffset( SelectionStart );
				UpdateCursor( SelectionStart );
			}
			else
			{
				selectText( SelectionStart, SelectionLength + 1 );
				SetTextOffset( ( SelectionStart + SelectionLength ) - 1 );
				UpdateCursor( SelectionStart + SelectionLength );
			}
		}

		private void LeftArrow()
		{
			// With a selection, Left collapses to its start. Otherwise it moves one character
			// left.
			if ( SelectionLength > 0 )
			{
				SetTextOffset( SelectionStart );
				UpdateCursor( SelectionStart );
			}
			else
			{
				SetTextOffset( m_cdCursor.Position - 1 );
				UpdateCursor( m_cdCursor.Position - 1 );
			}

			selectText( m_cdCursor.Position, 0 );
			Invalidate();
		}

		private void LeftShift()
		{
			// If the caret is at the selection start, Shift+Left grows the selection leftwards.
			// Otherwise the caret is at the end and the selection shrinks from there.
			if ( m_cdCursor.Position == SelectionStart )
			{
				selectText( SelectionStart - 1, SelectionLength + 1 );
				SetTextOffset( SelectionStart );
				UpdateCursor( SelectionStart );
			}
			else
			{
				selectText( SelectionStart, SelectionLength - 1 );
				SetTextOffset( ( SelectionStart + SelectionLength ) - 1 );
				UpdateCursor( SelectionStart + SelectionLength );
			}
		}

		private void Home( KeyEventArgs aKey )
		{
			if ( aKey.Shift )
			{
				// Shift+Home selects from 0 up to the end that is not under the caret. For
				// example, selection 3..5 with the caret at 5 becomes selectText(0, 3).
				if ( m_cdCursor.Position == SelectionStart )
				{
					selectText( 0, SelectionStart + SelectionLength );
				}
				else
				{
					selectText( 0, SelectionStart );
				}

				SetTextOffset( SelectionStart );
				UpdateCursor( SelectionStart );
			}
			else
			{
				SetTextOffset( 0 );
				UpdateCursor( 0 );
				selectText( m_cdCursor.Position, 0 );
			}

			RedrawForeground();
		}

		private void End( KeyEventArgs aKey )
		{
			if ( Text != null )
			{
				if ( aKey.Shift )
				{
					// Shift+End keeps the end not under the caret as the anchor and extends to
					// Text.Length. The oversized length passed here is clamped by selectText.
					if ( m_cdCursor.Position == SelectionStart )
					{
						selectText( SelectionStart + SelectionLength, Text.Length );
					}
					else
					{
						selectText( SelectionStart, Text.Length - SelectionStart );
					}

					SetTextOffset( Text.Length - 1 );
					UpdateCursor( Text.Length );
				}
				else
				{
					SetTextOffset( Text.Length - 1 );
					UpdateCursor( Text.Length );
					selectText( m_cdCursor.Position, 0 );
				}
			}

			RedrawForeground();
		}

		private void PageUp( KeyEventArgs aKey )
		{
			// Single-line control: PageUp acts as Home and PageDown as End.
			Home( aKey );
		}

		private void PageDown( KeyEventArgs aKey )
		{
			End( aKey );
		}

		private void Delete()
		{
			if ( Text == null )
			{
				return;
			}

			// Delete removes the selection if there is one, otherwise the character after the
			// caret. At the end of the text it removes nothing.
			if ( SelectionLength > 0 )
			{
				ReplaceText( SelectionStart, SelectionLength, string.Empty );
			}
			else
			{
				if ( SelectionStart < Text.Length )
				{
					ReplaceText( SelectionStart, 1, string.Empty );
				}
			}

			RedrawForeground();
		}

		private void BackSpace()
		{
			// Backspace removes the selection if there is one, otherwise the character before the
			// caret.
			if ( SelectionLength > 0 )
			{
				ReplaceText( SelectionStart, SelectionLength, string.Empty );
			}
			else
			{
				if ( m_cdCursor.Position > 0 )
				{
					ReplaceText( SelectionStart - 1, 1, string.Empty );
				}
			}

			RedrawForeground();
		}

		private string PeekText( int nStart, int nLength, string sText )
		{
			// Builds the text an edit would produce without assigning it. For example, PeekText(1,
			// 2, "X") on "abcd" gives "aXd".
			return Text.Substring( 0, nStart ) + sText + Text.Substring( nStart + nLength );
		}

		[SuppressMessage( "Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase" )]
		private void ReplaceText( int nStart, int nLength, string sText )
		{
			// The candidate text is validated in full. If it fails the pattern or exceeds
			// MaxLength, the text, selection and caret are left unchanged.
			string sNewText = PeekText( nStart, nLength, sText );

			if ( !m_Regex.IsMatch( sNewText ) )
			{
				return;
			}

			if ( sNewText.Length > MaxLength )
			{
				return;
			}

			Text = sNewText;

			if ( m_ClearButtonEnabled )
			{
				UpdateClearButton();
			}

			// The caret lands after the inserted text. For example, typing "5" at the end of "12"
			// gives "125", selection (3, 0), an offset computed for the clamped index 2, and the
			// caret at 3.
			selectText( nStart + sText.Length, 0 );

			SetTextOffset( SelectionStart + sText.Length );
			UpdateCursor( SelectionStart + SelectionLength );

			RedrawForeground();
			OnTextChanged( EventArgs.Empty );
		}

		private bool isPrintable( char aChar )
		{
			// Anything that is not a control character counts as printable.
			if ( char.IsControl( aChar ) )
			{
				return false;
			}

			return true;
		}

		private char ConvertToChar( KeyEventArgs aK )
		{
			// Treats the key value as a character and lowercases letters when Shift is not held.
			var cChar = (char)aK.KeyValue;

			if ( char.IsLetter( cChar ) && !aK.Shift )
			{
				cChar = char.ToLower( cChar, CultureInfo.CurrentCulture );
			}

			return cChar;
		}

		private void RoundTextBox_EnabledChanged( object sender, EventArgs e )
		{
			// When the control is disabled, the clear button setting is saved and the button
			// switched off. Re-enabling restores the saved setting.
			if ( Enabled )
			{
				ClearButtonEnabled = m_ClearButtonEnabled_Old;
			}
			else
			{
				m_ClearButtonEnabled_Old = ClearButtonEnabled;
				ClearButtonEnabled = false;
			}
		}

		private Rectangle GetMoveArea( int aCursorPosition )
		{
			// An empty rectangle is returned when there is no text.
			var rectRetValue = new Rectangle();

			if ( Text == null )
			{
				return rectRetValue;
			}

			int nRectLeft;

			string sText = GetDisplayedText();

			using ( Graphics g = CreateGraphics() )
			{
				// The band runs from the middle of the character before the caret to the middle of
				// the character after it, in control coordinates after scrolling. For example, a
				// prefix of 30 px, offset 0 and Left 6 give 36. An 8 px previous character puts X
				// at 32, and a 10 px next character gives width 36 + 5 - 32 = 9.
				SizeF sizeF = g.MeasureString( sText.Substring( 0, aCursorPosition ), Font );
				nRectLeft = (int)sizeF.Width - m_iTextOffset + m_RectDisplayedTextBounds.Left;

				if ( aCursorPosition <= 0 )
				{
					rectRetValue.X = nRectLeft;
				}
				else
				{
					rectRetValue.X = nRectLeft - (int)( g.MeasureString( sText.Substring( aCursorPosition - 1, 1 ), Font ).Width / 2 );
				}

				// At the end of the text there is no next character, so the band stops at the
				// caret.
				if ( aCursorPosition >= Text.Length )
				{
					rectRetValue.Width = nRectLeft - rectRetValue.X;
				}
				else
				{
					rectRetValue.Width = nRectLeft + (int)( g.MeasureString( sText.Substring( aCursorPosition, 1 ), Font ).Width / 2 ) - rectRetValue.X;
				}

				rectRetValue.Height = m_RectDisplayedTextBounds.Height;
				rectRetValue.Y = m_RectDisplayedTextBounds.Y;
			}

			return rectRetValue;
		}

		private string GetDisplayedText()
		{
			// With masking on, all measuring and drawing use the masked string rather than Text.
			if ( PasswordChar != 0 )
			{
				return ConvertToPasswordChar( Text, PasswordChar );
			}
			else
			{
				return Text;
			}
		}

		private int GetCursorPosition( Point aPoint )
		{
			if ( Text == null )
			{
				return 0;
			}

			Rectangle rect;
			int nRetValue;

			// The search walks from the current caret towards the click. It stops at the first
			// move area that contains the point or has passed it, and the result stays within
			// 0..Text.Length.
			if ( aPoint.X <= m_cdCursor.X )
			{
				for ( nRetValue = m_cdCursor.Position; nRetValue > 0; nRetValue-- )
				{
					rect = GetMoveArea( nRetValue );

					if ( rect.Contains( aPoint ) )
					{
						break;
					}
					if ( rect.Right <= aPoint.X )
					{
						break;
					}
				}

				if ( nRetValue <= 0 )
				{
					return 0;
				}
			}
			else
			{
				for ( nRetValue = m_cdCursor.Position; nRetValue < Text.Length; nRetValue++ )
				{
					rect = GetMoveArea( nRetValue );

					if ( rect.Contains( aPoint ) )
					{
						break;
					}
					if ( rect.X >= aPoint.X )
					{
						break;
					}
				}

				if ( nRetValue >= Text.Length )
				{
					return Text.Length;
				}
			}

			return nRetValue;
		}

		private void DrawClearButton( Graphics aGr, Rectangle aRec )
		{
			// A valid normal image replaces the drawn button, and DrawImageInsteadOfClearButton
			// then picks the normal or pressed image.
			if ( m_PngImageList != null )
			{
				if ( m_ImageIndexNormal >= 0 )
				{
					if ( m_ImageIndexNormal < m_PngImageList.Images.Count )
					{
						if ( m_PngImageList.Images[ m_ImageIndexNormal ] != null )
						{
							DrawImageInsteadOfClearButton( aGr, aRec );
							return;
						}
					}
				}
			}

			// The cross runs between about 0.296 and 0.704 of the button size. For a 15 px button
			// these are offsets of about 4.4 and 10.6.
			var pntStart = new GpPointF( aRec.X + ( ( 1.3f - (float)Math.Sqrt( 2D ) / 2.0f ) * aRec.Width / 2.0f ),
										aRec.Y + ( ( 1.3f - (float)Math.Sqrt( 2D ) / 2.0f ) * aRec.Height / 2.0f ) );
			var pntEnd = new GpPointF( aRec.X + ( ( 0.7f + (float)Math.Sqrt( 2D ) / 2.0f ) * aRec.Width / 2.0f ),
										aRec.Y + ( ( 0.7f + (float)Math.Sqrt( 2D ) / 2.0f ) * aRec.Height / 2.0f ) );

			var rectBounds = new Rectangle( aRec.X, aRec.Y, aRec.Width - 1, aRec.Height - 1 );

			m_DrawingHelper.SetSmoothingMode( SmoothingMode.SmoothingModeAntiAlias );
			m_DrawingHelper.FillEllipse( aGr, m_ClearButtonColor, rectBounds );
			m_DrawingHelper.DrawCircle( aGr, m_ClearButtonColor, rectBounds, KBorderWidth );

			// The strokes use BackColor so the cross appears cut out of the filled circle.
			m_DrawingHelper.DrawLine( aGr, BackColor, pntStart.X, pntStart.Y, pntEnd.X, pntEnd.Y, 2 * m_ScaleFactor.Height );

			m_DrawingHelper.DrawLine( aGr, BackColor, pntEnd.X, pntStart.Y, pntStart.X, pntEnd.Y, 2 * m_ScaleFactor.Height );
		}

		private void DrawImageInsteadOfClearButton( Graphics gr, Rectangle rectArea )
		{
			int nImageIndex = -1;

			// The pressed image is used only while the button is held and that index names an
			// existing image. Otherwise the normal image is used.
			if ( m_bClearButtonDown )
			{
				if ( m_PngImageList != null )
				{
					if ( m_ImageIndexPressed >= 0 )
					{
						if ( m_ImageIndexPressed < m_PngImageList.Images.Count )
						{
							if ( m_PngImageList.Images[ m_ImageIndexPressed ] != null )
							{
								nImageIndex = m_ImageIndexPressed;
							}
						}
					}
				}
			}
			if ( nImageIndex == -1 )
			{
				if ( m_PngImageList != null && m_ImageIndexNormal >= 0 && m_ImageIndexNormal < m_PngImageList.Images.Count && m_PngImageList.Images[ m_ImageIndexNormal ] != null )
				{
					nImageIndex = m_ImageIndexNormal;
				}
			}
			if ( ( m_PngImageList != null ) && ( nImageIndex >= 0 ) && ( nImageIndex < m_PngImageList.Images.Count ) && ( m_PngImageList.Images[ nImageIndex ] != null ) )
			{
				var clrButton = m_PngImageList.Images[ nImageIndex ];

				// The image is centred in the button area. For example, a 12 px image in a 15 px
				// area is offset by 3 / 2 = 1.
				int nLeft = rectArea.X + ( rectArea.Width - clrButton.Size.Width ) / 2;
				int nTop = rectArea.Y + ( rectArea.Height - clrButton.Size.Height ) / 2;

				var clrDest = new Rectangle( nLeft, nTop, clrButton.Size.Width, clrButton.Size.Height );

				clrButton.Draw( gr, clrDest );
			}
		}

		private Rectangle GetClearButtonRectangle()
		{
			// The button is a square with side KImageHeight * Height, placed against the right
			// margin and centred vertically. For a 160 x 23 control: side 15, left 160 - 6 - 15 =
			// 139, top 4.
			int iRectHeight = (int)Math.Round( KImageHeight * Height );
			int iRectWidth = iRectHeight;
			int iRectLeft = Width - Margins.Right - iRectWidth;
			int iRectTop = (int)( ( Height - iRectHeight ) / 2f );

			return new Rectangle( iRectLeft, iRectTop, iRectWidth, iRectHeight );
		}

		public void Paste()
		{
			// Into empty text the clipboard string is inserted at the caret. Otherwise it replaces
			// the selection. Both paths go through ReplaceText, so a paste that breaks the pattern
			// or MaxLength inserts nothing. Clipboard content that is not a string is ignored.
			if ( ( Text == null ) || ( Text == string.Empty ) )
			{
				IDataObject idobDataObj = Clipboard.GetDataObject();
				if ( idobDataObj.GetDataPresent( DataFormats.StringFormat ) )
				{
					string strBuffer = (string)idobDataObj.GetData( DataFormats.StringFormat );

					if ( strBuffer != string.Empty )
					{
						ReplaceText( SelectionStart, 0, strBuffer );
						Select( m_cdCursor.Position, 0 );
					}
				}
			}
			else
			{
				string strBuffer = string.Empty;

				IDataObject idobDataObj = Clipboard.GetDataObject();
				if ( idobDataObj.GetDataPresent( DataFormats.StringFormat ) )
				{
					strBuffer = (string)( idobDataObj.GetData( DataFormats.StringFormat ) );
				}

				if ( strBuffer != string.Empty )
				{
					ReplaceText( SelectionStart, SelectionLength, strBuffer );
					Select( m_cdCursor.Position, 0 );
				}
			}
		}

		public void Copy()
		{
			if ( SelectionLength > 0 )
			{
				// Copies the real characters, even when the display is masked.
				Clipboard.SetDataObject( Text.Substring( SelectionStart, SelectionLength ) );
			}
		}

		public void Cut()
		{
			// The selection is copied before it is removed. If ReplaceText rejects the shorter
			// text, it stays while the clipboard still holds the copy.
			Copy();
			ReplaceText( SelectionStart, SelectionLength, string.Empty );

			Select( SelectionStart, 0 );
			UpdateCursor( SelectionStart );
		}

		public void Clear()
		{
			// Assigns Text directly, bypassing the pattern check and the ClearClick event.
			Text = string.Empty;
		}

		private void fitSelection()
		{
			// Keeps the selection inside text assigned from outside. For example, start 5 in a
			// 3-character text becomes Select(3, 0).
			if ( Text == null )
			{
				Select( 0, 0 );
			}
			else if ( SelectionStart >= Text.Length )
			{
				Select( Text.Length, 0 );
			}
			else if ( ( SelectionStart + SelectionLength ) > Text.Length )
			{
				Select( SelectionStart, Text.Length - SelectionStart );
			}
		}

		#endregion

		#region EnterPressed Event

		public event EventHandler EnterPressed;

		#endregion

		#region ClearClicked Event

		public event CancelEventHandler ClearClick;

		#endregion

		#region TextChanged Event

		/// <summary>
		/// Forwards subscriptions to the inherited TextChanged, so handlers receive the events
		/// raised by the base OnTextChanged.
		/// </summary>
		public new event EventHandler TextChanged
		{
			add
			{
				base.TextChanged += value;
			}
			remove
			{
				base.TextChanged -= value;
			}
		}

		#endregion
	}

	#endregion
}
