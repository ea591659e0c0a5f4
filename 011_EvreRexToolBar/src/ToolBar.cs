using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using System.Collections.Generic;

namespace EvreRex.ToolBar
{
    /// <summary>
    /// Represents a custom tool bar component.
    /// </summary>
    public class ToolBar : DoubleBufferingControl
    {
        #region Constants
        /// <summary>
        /// A radius of zero gives square corners, and the tool layout then reserves no extra room
        /// at the ends for rounding.
        /// </summary>
        private const int CDefaultRadius = 0;
        /// <summary>
        /// Defines a default number of animation steps which are moved to scroll to another page of the tool bar tools.
        /// </summary>
        private const int CNumberOfSteps = 10;
        
        /// <summary>
        /// Defines a default tool bar movement threshold value (in pixels) in which is performed a gesture action.
        /// </summary>
        private const int CDefaultMoveLength = 50;
        
        /// <summary>
        /// Defines a default width of the tool bar.
        /// </summary>
        private const int CDefaultWidth = 150;
        
        /// <summary>
        /// Defines a default height of the tool bar.
        /// </summary>
        private const int CDefaultHeight = 40;
        
        /// <summary>
        /// Defines a default opacity of the gradient effect on the tool bar.
        /// </summary>
        private const int CDefaultOpacity = 75;

        /// <summary>
        /// Defines a default border color of the tool bar.
        /// </summary>
        private readonly Color CDefaultBorderColor = Color.White;

        /// <summary>
        /// Defines a default border color when the tool bar has focus.
        /// </summary>
        private readonly Color CDefaultBorderColorFocused = Color.White;

        /// <summary>
        /// Defines a default gradient color.
        /// </summary>
        private static Color DefaultColor1 = Color.FromArgb(149, 149, 149);
        /// <summary>
        /// Together with DefaultColor1 these are the four stops that both gradient backgrounds
        /// start with and return to when reset.
        /// </summary>
        private static Color DefaultColor2 = Color.FromArgb(90, 90, 90);
        private static Color DefaultColor3 = Color.FromArgb(72, 72, 72);
        private static Color DefaultColor4 = Color.FromArgb(36, 36, 36);

        /// <summary>
        /// Defines a default number of tools per each page of the tool bar.
        /// </summary>
        private const int CDefaultToolsPerPage = 4;
        /// <summary>
        /// The Reset and ShouldSerialize methods of ToolsSeparatorColor compare against this field,
        /// while the constructor uses CDefaultToolsSeparatorColor. Both hold black.
        /// </summary>
        private static Color CDefaultToolSeperatorColor = Color.Black;
        private readonly Color CDefaultToolsSeparatorColor = Color.Black;
        /// <summary>
        /// -1 means no tool is selected. The SelectedToolIndex setter accepts it without any range
        /// check.
        /// </summary>
        private const int CDefaultSelectedToolIndex = -1;
        private const int CDefaultActivePage = 0;
        private const GradientFillDirection CDefaultBackgroundFillDirection = GradientFillDirection.TopToBottom;
        private const Orientation CDefaultOrientation = Orientation.Horizontal;
        private const bool CDefaultShowToolsSeparators = true;
        private const bool CDefaultUseGradientBackground = true;
        private const bool CDefaultDisplayCursor = true;
        private const bool CDefaultContinuousScroll = false;
        private const bool CDefaultAutoScaleImages = true;
        private const bool CDefaultShowCursorOnFirstTouch = false;
        private const DockStyle CDefaultDock = DockStyle.Bottom;
        
        /// <summary>
        /// Defines a ratio for value conversion for the opacity of the gradient effect
        /// on the tool bar.
        /// </summary>
        private const float COpacityRatio = 2.55f;
        
        private const int COpacityMin = 0;
        private const int COpacityMax = 100;
        /// <summary>
        /// One logical pixel. Drawing code multiplies it by the resolution factor, so it is 2
        /// device pixels at 192 dpi.
        /// </summary>
        private const int CBorderSize = 1;
        #endregion

        #region Member variables
        private DrawingHelper m_DrawingHelper;
        private Point m_startP;
        private PngImageCollection m_PngImageList;
        private ToolCollection m_ToolColection;
        /// <summary>
        /// Corners radius. 
        /// </summary>
        private int m_nRadius;
        private int m_nSelectedToolIndex;
        private int m_nActivePage;
        private bool m_bAutoScaleImages;

        /// <summary>
        /// The number of tools per each page.
        /// </summary>
        private int m_nToolsPerPage;
        /// <summary>
        /// Scroll displacement in device pixels used while a page animation runs. It is zero at
        /// rest and negative while animating toward the previous page.
        /// </summary>
        private int m_nOffset;
        /// <summary>
        /// Swipe threshold in logical pixels. The setter never lets it drop below CNumberOfSteps.
        /// </summary>
        private int m_nMinMouseMove;
        private Orientation m_Orientation;
        private bool m_bDisposed;
        private bool m_bMouseDown;
        /// <summary>
        /// Set here but never read in this file.
        /// </summary>
        private bool m_bSelectedToolIndexChanged = true;
        private bool m_bUseGradient;
        private bool m_bShowToolsSeparators;
        private bool m_bDisplayCursor;
        private Color m_ToolSeparatorColor;
        private Color m_BorderColor;
        private Color m_BorderColorFocused;
        private CursorSettings m_CursorSettings;
        private InkColor m_GradientBackground;
        private InkColor m_GradientBackgroundFocused;
        private GradientFillDirection m_BackgroundFillDirection;
        private bool m_bContinuousScroll;
        /// <summary>
        /// True only between an arrow key press and Enter, Escape or loss of focus. The
        /// highlighting cursor is painted only while it is set.
        /// </summary>
        private bool m_KeyNavigationStarted;
        private bool m_bShowCursorOnFirstTouch;
        /// <summary>
        /// Index of the tool under the finger since mouse down, used for touch feedback. -1 when
        /// there is none or the finger moved away.
        /// </summary>
        private int m_nMouseDownItemIdx = -1;
        private KeyNavigationSettings m_KeyNavigationSettings;
        /// <summary>
        /// Assigned here but never read in this file.
        /// </summary>
        private int m_PendingSelectedIndex = -1;
        /// <summary>
        /// Set around the highlight update in OnMouseUp so that the settings change does not
        /// trigger its own redraw. The selection change that follows redraws anyway.
        /// </summary>
        private bool m_bIgnoreKeyNavigationSettingsChange;
        public static bool UseManagedGradient = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the sub-settings objects and hooks their change events before assigning any
        /// property. The property setters redraw, and the collections must exist when they do.
        /// </summary>
        public ToolBar()
        {
            // initialization of the colection of the cursor settings
            m_CursorSettings = new CursorSettings();
            // Any change to the cursor, tools or images repaints only the foreground layer.
            // Gradient changes repaint the background.
            m_CursorSettings.PropertyChanged += OnChangedForeground;
            
            // initialization of the colection of the tools
            m_ToolColection = new ToolCollection();
            m_ToolColection.PropertyChanged += OnChangedForeground;
            m_ToolColection.PropertyChanged += OnToolCollectionChanged;
            
            // initialization of the colection of the used images
            m_PngImageList = new PngImageCollection();
            m_PngImageList.PropertyChanged += OnChangedForeground;
            
            // The settings object receives this control, so it is created before the highlighting
            // cursor defaults are applied below.
            m_KeyNavigationSettings = new KeyNavigationSettings(this);
            m_KeyNavigationSettings.PropertyChanged += OnKeyNavigationSettingsChanged;
            
            // set default keyboard navigation (highlighting cursor) settings
            m_KeyNavigationSettings.HighlightingCursor.SetDefaultValues(Color.LightSteelBlue, 
                new InkColor(Color.White, Color.Empty, Color.Empty, Color.Gray), Color.Transparent, 
                5, new Margins(5, 5, 5, 5), false);

            // reset the current settings of the highlighting cursor
            m_KeyNavigationSettings.HighlightingCursor.ResetCursorSettings();
            
            // initialization of the gradient background properties
            m_GradientBackground = new InkColor();
            // Both gradients start from the same defaults, so focus changes the border only until
            // one of them is customised.
            m_GradientBackground.SetDefaultValues(DefaultColor1, DefaultColor2,
                DefaultColor3, DefaultColor4);
            m_GradientBackground.PropertyChanged += OnChangedBackground;
            
            m_GradientBackgroundFocused = new InkColor();
            m_GradientBackgroundFocused.SetDefaultValues(DefaultColor1, DefaultColor2,
                DefaultColor3, DefaultColor4);
            m_GradientBackgroundFocused.PropertyChanged += OnChangedBackground;
            
            // stores the current radius
            m_nRadius = CDefaultRadius;

            // turns on/off continuous scrolling functionality
            ContinuousScroll = CDefaultContinuousScroll;
            
            // detects the current screen resolution
            Margins.ScaleFactor = DetectResolution();
            
            // turns on/off painting cursor symbol
            DisplayCursor = CDefaultDisplayCursor;
            
            // sets a default minimum mouse move value to invoke an event
            m_nMinMouseMove = CDefaultMoveLength;
            
            // turns on/off painting separators between each tool of the activated page
            ShowToolsSeparators = CDefaultShowToolsSeparators;           
            
            // assigns a default color of the separator betwenn each tool of the 
            // activated page
            ToolsSeparatorColor = CDefaultToolsSeparatorColor;

            // sets a number of tools per each page of the tool bar
            ToolsPerPage = CDefaultToolsPerPage;
            
            // sets a default index of the selected tool
            SelectedToolIndex = CDefaultSelectedToolIndex;
            
            // sets a default active page of the tool bar which determine the page that
            // will be drawed
            ActivePage = CDefaultActivePage;
            
            // Cleared before any further property assignments so that Dispose releases resources
            // exactly once.
            m_bDisposed = false;
            
            // turns on/off the gradient background functionality
            UseGradientBackground = CDefaultUseGradientBackground;
            
            // assigns a default matching border color of the control
            BorderColor = CDefaultBorderColor;
            
            // assigns a default matching highlightef border color of the control
            BorderColorFocused = CDefaultBorderColorFocused;
            
            // sets a default size of the control
            this.Width = CDefaultWidth;
            // Defaults are in device pixels and are not scaled by the resolution factor detected
            // above.
            this.Height = CDefaultHeight;
            
            // sets a default fill direction of the gradient background color
            BackgroundFillDirection = CDefaultBackgroundFillDirection;
            
            // sets a default orientation of the control
            Orientation = CDefaultOrientation;
            
            // initialization of the helper class for graphical operations
            m_DrawingHelper = new DrawingHelper();
        
            // sets the ToolBar to handle the mode when cursor is painted on the first
            // touch of the tool
            m_bShowCursorOnFirstTouch = CDefaultShowCursorOnFirstTouch;
            
            // sets the ToolBar's images to be automatically re-sized according to the
            // specified size of the ToolBar
            m_bAutoScaleImages = CDefaultAutoScaleImages;
            // Starts false so the key navigation redraws triggered during construction are not
            // suppressed.
            m_bIgnoreKeyNavigationSettingsChange = false;            
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the minimum touch movement pixels.
        /// </summary>
        /// <value>The minimum touch movement pixels.</value>
        public int MinMouseMove
        {
            get
            {
                return m_nMinMouseMove;
            }
            set
            {
                // The floor equals the animation step count, so a value of 3 is stored as 10.
                if (value < CNumberOfSteps)
                {
                    m_nMinMouseMove = CNumberOfSteps;
                }
                else
                {
                    m_nMinMouseMove = value;
                }
            }
        }

        /// <summary>
        /// Resets the minimal mouse move value.
        /// </summary>
        protected virtual void ResetMinMouseMove()
        {
            MinMouseMove = CDefaultMoveLength;
        }

        /// <summary>
        /// Determines whether the value of the minimal mouse move should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the minimal mouse move differs from
        /// its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeMinMouseMove()
        {
            // Persisted only when it differs from 50 logical pixels.
            return !(MinMouseMove == CDefaultMoveLength);
        }

        /// <summary>
        /// Gets the keyboard navigation settings.
        /// </summary>
        /// <value>The keyboard navigation settings.</value>
        public KeyNavigationSettings KeyNavigation
        {
            get
            {
                return m_KeyNavigationSettings;
            }
        }

        /// <summary>
        /// Resets the keyboard navigation settings.
        /// </summary>
        protected virtual void ResetKeyNavigation()
        {
            KeyNavigation.ResetToDefault();
        }

        /// <summary>
        /// Gets the cursor settings.
        /// </summary>
        /// <value>The cursor settings.</value>
        public CursorSettings Cursor
        {
            get
            {
                return m_CursorSettings;
            }
        }

        /// <summary>
        /// Resets the cursor settings.
        /// </summary>
        protected virtual void ResetCursor()
        {
            Cursor.ResetCursorSettings();
        }

        /// <summary>
        /// Determines whether the value of the cursor settings should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the cursor settings differs from
        /// its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeCursor()
        {
            // Always persisted, even when every cursor setting is at its default.
            return true;
        }

        /// <summary>
        /// Gets or sets whether the tools separators will be drawed.
        /// </summary>
        /// <value>Whether the tools separators will be drawed.</value>
        public bool ShowToolsSeparators
        {
            get
            {
                return m_bShowToolsSeparators;
            }
            set
            {
                m_bShowToolsSeparators = value;
                RedrawForeground();
            }
        }

        /// <summary>
        /// Resets the support for showing tool separators.
        /// </summary>
        protected virtual void ResetShowToolsSeparators()
        {
            ShowToolsSeparators = CDefaultShowToolsSeparators;
        }

        /// <summary>
        /// Determines whether the value of the support for showing tool separators should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the support for showing tool separators
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeShowToolsSeparators()
        {
            // The default is true, so only a false value is written out.
            return !ShowToolsSeparators;
        }
        
        /// <summary>
        /// Gets or sets the color of the toolbar tools separators.
        /// </summary>
        /// <value>The color of the toolbar tools separators.</value>
        public Color ToolsSeparatorColor
        {
            get
            {
                return m_ToolSeparatorColor;
            }
            set
            {
                // The equality check skips needless repaints when the same color is assigned
                // again.
                if (m_ToolSeparatorColor != value)
                {
                    m_ToolSeparatorColor = value;
                    RedrawForeground();
                }
            }
        }

        /// <summary>
        /// Resets the tools separator color.
        /// </summary>
        protected virtual void ResetToolsSeparatorColor()
        {
            ToolsSeparatorColor = CDefaultToolSeperatorColor;
        }

        /// <summary>
        /// Determines whether the value of the the tools separator color should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the the tools separator color
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeToolsSeparatorColor()
        {
            // Compares against CDefaultToolSeperatorColor, the same field that the reset method
            // restores.
            return ToolsSeparatorColor != CDefaultToolSeperatorColor;
        }

        /// <summary>
        /// Gets or sets the active page which is been drawed.
        /// </summary>
        /// <value>The active page which is been drawed.</value>
        public int ActivePage
        {
            get
            {
                return m_nActivePage;
            }
            set
            {
                // No range check is done here. Draw wraps or clamps out-of-range pages on the next
                // paint, which lets the animation simply add or subtract one.
                if (m_nActivePage != value)
                {
                    m_nActivePage = value;
                    RedrawForeground();
                }
            }
        }

        /// <summary>
        /// Resets the active page of the tool bar.
        /// </summary>
        protected virtual void ResetActivePage()
        {
            ActivePage = CDefaultActivePage;
        }

        /// <summary>
        /// Determines whether the value of the active page of the tool bar should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the active page of the tool bar
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeActivePage()
        {
            return !(ActivePage == CDefaultActivePage);
        }

        /// <summary>
        /// Gets or sets the value that determine the image scaling manner.
        /// </summary>
        /// <value>Value which determine the image scaling manner.</value>
        public bool AutoScaleImages
        {
            get
            {
                return m_bAutoScaleImages;
            }
            set
            {
                if (m_bAutoScaleImages != value)
                {
                    m_bAutoScaleImages = value;
                    RedrawForeground();
                }
            }
        }

        /// <summary>
        /// Resets the image scaling to the default value.
        /// </summary>
        protected virtual void ResetAutoScaleImages()
        {
            AutoScaleImages = CDefaultAutoScaleImages;
        }

        /// <summary>
        /// Determines whether image scaling should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the image scaling
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeAutoScaleImages()
        {
            // The default is true, so only false is persisted.
            return !AutoScaleImages;
        }

        /// <summary>
        /// Gets or sets whether the background will be filled by the gradient color.
        /// </summary>
        /// <value>Whether the background will be filled by the gradient color.</value>
        public bool UseGradientBackground
        {
            get
            {
                return m_bUseGradient;
            }
            set
            {
                m_bUseGradient = value;
                RedrawBackground();
            }
        }

        /// <summary>
        /// Resets the value of the support for a gradient background.
        /// </summary>
        protected virtual void ResetUseGradientBackground()
        {
            UseGradientBackground = CDefaultUseGradientBackground;
        }

        /// <summary>
        /// Determines whether the value of the support for a gradient background should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the support for a gradient background
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeUseGradientBackground()
        {
            // The default is true, so only false is persisted.
            return !UseGradientBackground;
        }

        /// <summary>
        /// Gets or sets whether the cursor will be drawed around the selected tool.
        /// </summary>
        /// <value>Whether the cursor will be drawed around the selected tool.</value>
        public bool DisplayCursor
        {
            get
            {
                return m_bDisplayCursor;
            }
            set
            {
                m_bDisplayCursor = value;
                RedrawForeground();
            }
        }

        /// <summary>
        /// Resets the value of displaying the cursor.
        /// </summary>
        protected virtual void ResetDisplayCursor()
        {
            DisplayCursor = CDefaultDisplayCursor;
        }

        /// <summary>
        /// Determines whether the value of displayig the cursor should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of displayig the cursor
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeDisplayCursor()
        {
            // The default is true, so only false is persisted.
            return !DisplayCursor;
        }

        /// <summary>
        /// Gets the collection of tools.
        /// </summary>
        /// <value>The collection of tools.</value>
        public ToolCollection Tools
        {
            get
            {
                return m_ToolColection;
            }
        }

        /// <summary>
        /// Resets the collection of tools.
        /// </summary>
        protected virtual void ResetTools()
        {
            Tools.Clear();
        }

        /// <summary>
        /// Gets or sets the background color of the tool bar.
        /// </summary>
        /// <value>The background color of the tool bar.</value>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Skips the background repaint when the color does not change. The color is only
                // visible while UseGradientBackground is false.
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    RedrawBackground();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color of the tool bar.
        /// </summary>
        /// <value>The border color of the control.</value>
        public Color BorderColor
        {
            get
            {
                return m_BorderColor;
            }
            set
            {
                m_BorderColor = value;
                RedrawBackground();
            }
        }

        /// <summary>
        /// Resets the border color of the tool bar.
        /// </summary>
        protected virtual void ResetBorderColor()
        {
            BorderColor = CDefaultBorderColor;
        }

        /// <summary>
        /// Determines whether the value of the border color of the tool bar should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current border color of the tool bar
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeBorderColor()
        {
            return BorderColor != CDefaultBorderColor;
        }

        /// <summary>
        /// Gets the gradient background of the tool bar.
        /// </summary>
        /// <value>The gradient background of the tool bar.</value>
        public InkColor GradientBackground
        {
            get
            {
                return m_GradientBackground;
            }
        }

        /// <summary>
        /// Resets the gradient background of the tool bar.
        /// </summary>
        protected virtual void ResetGradientBackground()
        {
            // Assigns each stop through its property, so each assignment raises a change event and
            // triggers a background redraw.
            GradientBackground.Color1 = DefaultColor1;
            GradientBackground.Color2 = DefaultColor2;
            GradientBackground.Color3 = DefaultColor3;
            GradientBackground.Color4 = DefaultColor4;
        }

        /// <summary>
        /// Gets or sets the value that determine the direction of the tool bar's background
        /// color.
        /// </summary>
        /// <value>The value that determine the direction of the tool bar's background
        /// color.</value>
        public GradientFillDirection BackgroundFillDirection
        {
            get
            {
                return m_BackgroundFillDirection;
            }
            set
            {
                m_BackgroundFillDirection = value;
                RedrawBackground();
            }
        }

        /// <summary>
        /// Resets the direction of the background color fill.
        /// </summary>
        protected virtual void ResetBackgroundFillDirection()
        {
            BackgroundFillDirection = CDefaultBackgroundFillDirection;
        }

        /// <summary>
        /// Determines whether the value of the filling direction of the background color of the tool bar should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the filling direction of the background color of the tool bar
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeBackgroundFillDirection()
        {
            return !(BackgroundFillDirection == CDefaultBackgroundFillDirection);
        }

        /// <summary>
        /// Gets or sets the index of the selected tool.
        /// </summary>
        /// <value>The index of the selected tool.</value>
        public int SelectedToolIndex
        {
            get
            {
                return m_nSelectedToolIndex;
            }
            set
            {
                // Reassigning the current index neither repaints nor raises
                // SelectedToolIndexChanged.
                if (value == m_nSelectedToolIndex)
                {
                    return;
                }

                // Negative values clear the selection without validation. Only non-negative values
                // are range- and enabled-checked.
                if (value > -1)
                {
                    // An out-of-range index is ignored silently. The old selection stays and no
                    // event is raised.
                    if (this.Tools == null || this.Tools.Count - 1 < value)
                    {
                        return;
                    }

                    // Disabled tools cannot be selected. A tap or Enter on one leaves the
                    // selection unchanged.
                    if (!this.Tools[value].Enabled)
                    {
                        return;
                    }
                }

                // The field is updated before the repaint and the event, so handlers see the new
                // index and the new picture.
                m_nSelectedToolIndex = value;
                RedrawForeground();
                this.OnSelectedToolIndexChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets the index of the selected tool.
        /// </summary>
        protected virtual void ResetSelectedToolIndex()
        {
            SelectedToolIndex = CDefaultSelectedToolIndex;
        }
        
        /// <summary>
        /// Determines whether the value of the index of the selected tool should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the index of the selected tool
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeSelectedToolIndex()
        {
            return !(SelectedToolIndex == CDefaultSelectedToolIndex);
        }

        /// <summary>
        /// Gets or sets the orientation of the tool bar.
        /// </summary>
        /// <value>The orientation of the tool bar.</value>
        public Orientation Orientation
        {
            get
            {
                return m_Orientation;
            }
            set
            {
                // Setting the orientation overrides BackgroundFillDirection. A custom fill
                // direction must therefore be assigned after the orientation, not before.
                m_Orientation = value;
                if (m_Orientation == Orientation.Horizontal)
                {
                    BackgroundFillDirection = GradientFillDirection.TopToBottom;
                }
                else
                {
                    BackgroundFillDirection = GradientFillDirection.LeftToRight;
                }

                RedrawBackground();
            }
        }

        /// <summary>
        /// Resets the orientation of the tool bar.
        /// </summary>
        protected virtual void ResetOrientation()
        {
            Orientation = CDefaultOrientation;
        }

        /// <summary>
        /// Determines whether the value of the orientation of the tool bar should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the orientation of the tool bar
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeOrientation()
        {
            return !(Orientation == CDefaultOrientation);
        }        

        /// <summary>
        /// Gets or sets the number of tools per each toolbar page.
        /// </summary>
        /// <value>The number of tools per each toolbar page.</value>
        public int ToolsPerPage
        {
            get
            {
                return m_nToolsPerPage;
            }
            set
            {
                // Zero or negative counts are stored as 1. The divisions in Draw, hit testing and
                // layout rely on the count never being zero.
                if (m_nToolsPerPage != value)
                {
                    if (value < 1)
                    {
                        m_nToolsPerPage = 1;
                    }
                    else
                    {
                        m_nToolsPerPage = value;
                    }
                    
                    RedrawForeground();
                }
            }
        }

        /// <summary>
        /// Resets the number of tools per each toolbar page.
        /// </summary>
        protected virtual void ResetToolsPerPage()
        {
            ToolsPerPage = CDefaultToolsPerPage;
        }

        /// <summary>
        /// Indicates whether the value of the number of tools per each toolbar page
        /// should be persisted.
        /// </summary>
        /// <returns>If the specified property differs from its default value,
        /// the return value is true; otherwise, false.</returns>
        protected virtual bool ShouldSerializeToolsPerPage()
        {
            return !(ToolsPerPage == CDefaultToolsPerPage);
        }

        /// <summary>
        /// Gets or sets the border color when the toolbar has focus.
        /// </summary>
        /// <value>The border color.</value>
        public Color BorderColorFocused
        {
            get
            {
                return m_BorderColorFocused;
            }
            set
            {
                // No redraw happens here. A new focused border color shows only at the next
                // background repaint, for example on a focus change.
                m_BorderColorFocused = value;
            }
        }

        /// <summary>
        /// Resets the border color of the focused tool bar.
        /// </summary>
        protected virtual void ResetBorderColorFocused()
        {
            BorderColorFocused = CDefaultBorderColorFocused;
        }

        /// <summary>
        /// Determines whether the value of the border color of the focused tool bar should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current border color of the focused tool bar
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeBorderColorFocused()
        {
            // Compared with white, the default focused border color.
            return BorderColorFocused != CDefaultBorderColorFocused;
        }

        /// <summary>
        /// Gets the gradient background color of the focused tool bar.
        /// </summary>
        /// <value>The background color.</value>
        public InkColor GradientBackgroundFocused
        {
            get
            {
                return m_GradientBackgroundFocused;
            }
        }

        /// <summary>
        /// Resets the gradient background of the focused tool bar.
        /// </summary>
        protected virtual void ResetGradientBackgroundFocused()
        {
            GradientBackgroundFocused.Color1 = DefaultColor1;
            GradientBackgroundFocused.Color2 = DefaultColor2;
            GradientBackgroundFocused.Color3 = DefaultColor3;
            GradientBackgroundFocused.Color4 = DefaultColor4;
        }

        /// <summary>
        /// Gets the collection of the used images.
        /// </summary>
        /// <value>The collection of the images.</value>
        public PngImageCollection Images
        {
            get
            {
                return m_PngImageList;
            }
        }

        /// <summary>
        /// Resets the images of the control.
        /// </summary>
        protected virtual void ResetImages()
        {
            Images.Clear();
        }

        /// <summary>
        /// Gets or sets the tool bar border radius.
        /// </summary>
        /// <value>The border radius of the tool bar.</value>
        public int Radius
        {
            get
            {
                return m_nRadius;
            }
            set
            {
                if (m_nRadius != value)
                {
                    // Because the radius also shifts and shortens the tool area in the paint
                    // methods, changing it moves the tools as well as the corners.
                    m_nRadius = value;
                    RedrawBackground();
                }
            }
        }

        /// <summary>
        /// Resets the radius of the border of the tool bar.
        /// </summary>
        protected virtual void ResetRadius()
        {
            Radius = CDefaultRadius;
        }

        /// <summary>
        /// Indicates whether the value of the radius of the border of the tool bar
        /// should be persisted.
        /// </summary>
        /// <returns>If the specified property differs from its default value,
        /// the return value is true; otherwise, false.</returns>
        protected virtual bool ShouldSerializeRadius()
        {
            return !(Radius == CDefaultRadius);
        }

        /// <summary>
        /// Gets or sets whether the tool bar uses the continuous scroll functionality.
        /// </summary>
        /// <value>The tool bar uses the continuous scroll functionality.</value>
        public bool ContinuousScroll
        {
            get
            {
                return m_bContinuousScroll;
            }
            // Changing this does not repaint. The new wrapping behaviour takes effect at the next
            // page change or repaint.
            set
            {
                if (m_bContinuousScroll != value)
                {
                    m_bContinuousScroll = value;
                }
            }
        }

        /// <summary>
        /// Resets the value of the continuous scrolling functionality to the default value.
        /// </summary>
        protected virtual void ResetContinuousScroll()
        {
            ContinuousScroll = CDefaultContinuousScroll;
        }

        /// <summary>
        /// Determines whether the value of the continuous scrolling functionality should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of the continuous scrolling functionality
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeContinuousScroll()
        {
            // The default is false, so only true is persisted.
            return ContinuousScroll;
        }

        /// <summary>
        /// Gets or sets whether the cursor is painted on the first touch of the control item.
        /// </summary>
        /// <value>The show cursor first touch.</value>
        public bool ShowCursorOnFirstTouch
        {
            get
            {
                return m_bShowCursorOnFirstTouch;
            }
            set
            {
                if (m_bShowCursorOnFirstTouch != value)
                {
                    m_bShowCursorOnFirstTouch = value;
                }
            }
        }

        /// <summary>
        /// Resets the value of painting the cursor on the first touch of the control item.
        /// </summary>
        protected virtual void ResetShowCursorOnFirstTouch()
        {
            ShowCursorOnFirstTouch = CDefaultShowCursorOnFirstTouch;
        }

        /// <summary>
        /// Determines whether the value of painting the cursor on the first touch of the control item
        /// should be persisted.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the current value of painting the cursor on the first touch of the control item
        /// differs from its default value; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldSerializeShowCursorOnFirstTouch()
        {
            return ShowCursorOnFirstTouch != CDefaultShowCursorOnFirstTouch;
        }
        #endregion

        #region Events
        public event EventHandler SelectedToolIndexChanged;
        public event EventHandler SelectedToolPressedAgain;
        #endregion

        #region Overrides
        /// <summary>
        /// Arrow keys move only the highlight. Enter commits it to SelectedToolIndex, and Escape
        /// puts the highlight back on the selected tool.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown (e);
            if (!this.KeyNavigation.KeyNavigation)
            {
                // keyboard navigation is off
                return;
            }

            // The first key press starts from the current selection, so the first arrow moves one
            // tool away from it.
            if (this.KeyNavigation.HighlightedToolIndex == -1)
            {
                this.KeyNavigation.HighlightedToolIndex = this.SelectedToolIndex;
            }

            // Right/Left are used when horizontal and Down/Up when vertical. The other axis's keys
            // do nothing.
            if ((this.Orientation == Orientation.Horizontal && e.KeyCode == Keys.Right) ||
                (this.Orientation == Orientation.Vertical && e.KeyCode == Keys.Down))
            {
                this.m_KeyNavigationStarted = true;
                // No bounds check is made here against the tool count.
                this.KeyNavigation.HighlightedToolIndex++;
            }
            else if ((this.Orientation == Orientation.Horizontal && e.KeyCode == Keys.Left) ||
                (this.Orientation == Orientation.Vertical && e.KeyCode == Keys.Up))
            {
                this.m_KeyNavigationStarted = true;
                this.KeyNavigation.HighlightedToolIndex--;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                this.m_KeyNavigationStarted = false;
                // Goes through the setter, so a disabled or out-of-range highlight does not change
                // the selection.
                this.SelectedToolIndex = this.KeyNavigation.HighlightedToolIndex;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.m_KeyNavigationStarted = false;                
                this.KeyNavigation.HighlightedToolIndex = this.SelectedToolIndex;
                this.RedrawForeground();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:SelectedToolIndexChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnSelectedToolIndexChanged(EventArgs e)
        {
            if (this.SelectedToolIndexChanged != null)
            {
                this.SelectedToolIndexChanged(this, e);
            }
        }
        
        /// <summary>
        /// Raises the <see cref="E:SelectedToolPressedAgain"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnSelectedToolPressedAgain(EventArgs e)
        {
            if (this.SelectedToolPressedAgain != null)
            {
                this.SelectedToolPressedAgain(this, e);
            }
        }

        /// <summary>
        /// Dock is not set by the constructor and starts as None, so any other value is persisted.
        /// </summary>
        protected virtual bool ShouldSerializeDock() 
        { 
            return this.Dock != DockStyle.None; 
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Restarts the highlight on the selected tool each time focus arrives.
            if (this.KeyNavigation != null)
            {
                this.KeyNavigation.HighlightedToolIndex = this.SelectedToolIndex;
            }

            // The background is repainted because the focused gradient and border color may differ
            // from the unfocused ones.
            this.RedrawBackground();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (this.KeyNavigation != null)
            {
                this.m_KeyNavigationStarted = false;
                // -1 makes OnKeyDown seed the highlight from the selection again after focus
                // returns.
                this.KeyNavigation.HighlightedToolIndex = -1;
            }

            this.RedrawBackground();
        }

        /// <summary>
        /// Draws the background.
        /// </summary>
        /// <param name="gxOff">The gx off.</param>
        protected override void DrawBackGround(Graphics gxOff)
        {
            // fill background
            if(!this.UseGradientBackground)
            {
                // The flat color path draws no border.
                gxOff.Clear(this.BackColor);
                return;
            }
         
            // The fill is drawn without anti-aliasing. PaintBackground itself switches to high
            // quality before filling.
            this.m_DrawingHelper.SetSmoothingMode(SmoothingMode.SmoothingModeNone);
            if (this.Focused)
            {
                this.PaintBackground(gxOff, this.GradientBackgroundFocused);
            }
            else
            {
                this.PaintBackground(gxOff, this.GradientBackground);
            }

            // draw border
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Smoothing the border is applied only on Windows CE. On other platforms the
                // border is drawn aliased.
                m_DrawingHelper.SetSmoothingMode(SmoothingMode.SmoothingModeAntiAlias);
            }
            else
            {
                m_DrawingHelper.SetSmoothingMode(SmoothingMode.SmoothingModeNone);
            }
            
            if (this.Focused)
            {
                this.DrawBorder(gxOff, this.BorderColorFocused, this.Radius);
            }
            else
            {
                this.DrawBorder(gxOff, this.BorderColor, this.Radius);
            }
        }

        /// <summary>
        /// Draws the ToolBar's content.
        /// </summary>
        /// <param name="gxOff">The g xOff.</param>
        protected override void Draw(Graphics gxOff)
        {
            // Holds the zero-based index of the last page. With 4 per page, 8 tools give 1 and 9
            // tools give 2.
            int nTotalPages;
            // True only when the count is an exact multiple of ToolsPerPage, which relies on
            // integer division truncating.
            if (this.Tools.Count == (this.Tools.Count / this.ToolsPerPage) * this.ToolsPerPage)
            {
                nTotalPages = this.Tools.Count / this.ToolsPerPage - 1;
            }
            else
            {
                nTotalPages = this.Tools.Count / this.ToolsPerPage;
            }

            // The page moved before the first one. With continuous scrolling it wraps to the last
            // page, otherwise it stays on the first.
            if (m_nActivePage < 0)
            {
                if (this.ContinuousScroll)
                {
                    m_nActivePage = nTotalPages;
                }
                else
                {
                    m_nActivePage = 0;
                }
            }

            // The page moved past the last one. With continuous scrolling it wraps to the first
            // page.
            if (m_nActivePage > nTotalPages)
            {
                if (this.ContinuousScroll)
                {
                    m_nActivePage = 0;
                }
                else
                {
                    // Sets Count / ToolsPerPage. For an exact multiple this is one past the last
                    // page (8 tools, 4 per page gives 2), which the next check pulls back to 1.
                    m_nActivePage = this.Tools.Count / this.ToolsPerPage;
                }
            }
            
            // Catches an empty trailing page, one exactly at Count / ToolsPerPage when the count
            // divides evenly. Page 0 is left alone so an empty tool bar stays on page 0.
            if (this.Tools.Count % ToolsPerPage == 0 && this.Tools.Count / this.ToolsPerPage == this.m_nActivePage && this.m_nActivePage!=0)
            {
                this.m_nActivePage--;
            }

			// m_nOffset is nonzero only while AnimateRight or AnimateLeft are repainting frame by
			// frame.
			if (this.Orientation == Orientation.Vertical)
			{
				this.PaintToolsVertical(gxOff, m_nOffset);
			}
			else
			{
				this.PaintToolsHorizontal(gxOff, m_nOffset);
			}
        }
        
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first. The owned helpers are released afterwards and only on
            // the first call.
            base.Dispose (disposing);

            if (!m_bDisposed)
            {
                if (m_DrawingHelper != null)
                {
                    m_DrawingHelper.Dispose();
                    m_DrawingHelper = null;
                }

                if (m_PngImageList != null)
                {
                    m_PngImageList.Dispose();
                    m_PngImageList = null;
                }

                if (m_ToolColection != null)
                {
                    m_ToolColection.Dispose();
                    m_ToolColection = null;
                }
            }

            m_bDisposed = true;
        }
        
        /// <summary>
        /// Handles the MouseDown event of the control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/>
        /// instance containing the event data.
        /// </param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The start point is kept to tell a tap from a swipe in OnMouseUp and to cancel touch
            // feedback in OnMouseMove.
            m_startP = new Point(e.X, e.Y);
            this.m_bMouseDown = true;

            // turn on/off painting the cursor on the first touch of the tool
            if (this.m_bShowCursorOnFirstTouch)
            {
                // The touched tool is painted as selected right away. A point beyond the last tool
                // gives -1 and no repaint.
                this.m_nMouseDownItemIdx = this.GetSelectedToolIndex(new Point(e.X, e.Y));
                if (this.m_nMouseDownItemIdx > -1)
                {                    
                    DirtyForeground = true;
                    Refresh();
                }
            }

            if (this.KeyNavigation.KeyNavigation)
            {
                // Taking focus on touch lets the arrow keys work afterwards and switches to the
                // focused background.
                this.Focus();
            }
        }

        /// <summary>
        /// Occurs when the user moves the pen over the control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/>
        /// instance containing the event data.
        /// </param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!this.m_bMouseDown)
            {
                return;
            }

            // handling the mouse movement with showing the cursor on the first touch
            if (this.m_bShowCursorOnFirstTouch)
            {
                // The cancel distance is in raw device pixels and is not scaled. Moving more than
                // 30 px on either axis drops the touch highlight.
                int nMoveThreshold = 30;
                if (m_nMouseDownItemIdx != -1)
                {
                    if (Math.Abs(m_startP.Y - e.Y) > nMoveThreshold || Math.Abs(m_startP.X - e.X) > nMoveThreshold)
                    {
                        m_nMouseDownItemIdx = -1;
                        DirtyForeground = true;
                        Refresh();
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Distance moved along the scroll axis in logical pixels. A positive value means the
            // finger moved left or up.
            int lengthX;
            int length;
            bool bShouldRedrawView = false;
            // handling the mouse up event with showing the cursor on the first touch
            if (this.m_nMouseDownItemIdx != -1)
            {
                this.m_nMouseDownItemIdx = -1;
                // Touch feedback must be cleared on release. A swipe clears this flag again
                // because the animation repaints anyway.
                bShouldRedrawView = true;
            }

            if (this.Orientation == Orientation.Horizontal)
            {
                // Dividing by the scale factor turns device pixels into logical ones.
                lengthX = (int) ((m_startP.X - e.X) / Margins.ScaleFactor.Width);
            }
            else
            {
                lengthX = (int) ((m_startP.Y - e.Y) / Margins.ScaleFactor.Height);
            }

            if (this.m_bMouseDown)
            {
                // The logical distance is compared with the logical threshold. At a factor of 2
                // with the default of 50, a swipe needs more than 100 device pixels.
                if (Math.Abs(lengthX) > MinMouseMove)
                {
                    // perform scrolling action
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        length = this.Width;
                    }
                    else
                    {
                        length = this.Height;
                    }
                        
                    // Moving the finger left or up advances to the next page. The opposite
                    // direction goes back one page.
                    if (lengthX > 0)
                    {
                        // The animation length is the full control width or height, so one swipe
                        // always moves exactly one page.
                        AnimateRight(CNumberOfSteps, length);
                    }
                    else
                    {
                        AnimateLeft(CNumberOfSteps, length);
                    }
                    
                    bShouldRedrawView = false;
                }
                else
                {
                    // perform selecting a tool
                    int nSelectedToolIndex = this.GetSelectedToolIndex(new Point(e.X, e.Y));
                    if (nSelectedToolIndex != -1)
                    {
                        // Tapping the already selected tool raises SelectedToolPressedAgain
                        // instead of a selection change.
                        if (this.SelectedToolIndex == nSelectedToolIndex)
                        {
                            OnSelectedToolPressedAgain(EventArgs.Empty);
                        }
                        else
                        {
                            // The highlight is moved before the selection with change redraws
                            // suppressed, so only the selection setter repaints.
                            this.m_bIgnoreKeyNavigationSettingsChange = true;
                            if (this.KeyNavigation.KeyNavigation)
                            {
                                this.KeyNavigation.HighlightedToolIndex = nSelectedToolIndex;
                            }

                            this.m_bIgnoreKeyNavigationSettingsChange = false;
                            this.SelectedToolIndex = nSelectedToolIndex;
                        }
                    }
                }

                // Reset only after a complete down/up pair. A release without a prior press here
                // is neither a tap nor a swipe.
                this.m_bMouseDown = false;
            }

            if (bShouldRedrawView)
            {
                DirtyForeground = true;
                Refresh();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the index of the selected tool.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The index of the selected tool if any, otherwise -1</returns>
        private int GetSelectedToolIndex(Point point)
        {
            // Each tool gets an equal share of the full width or height. The radius insets and the
            // remainder pixels used when painting are not included.
            int toolWidth;
            int selectedIndex;
            if (Orientation == Orientation.Horizontal)
            {
                toolWidth = this.Width / ToolsPerPage;
                // Example: width 150 with 4 per page gives a tool width of 37, so x = 120 maps to
                // slot 3.
                selectedIndex = point.X / toolWidth;
            }
            else
            {
                toolWidth = this.Height / ToolsPerPage;
                selectedIndex = point.Y / toolWidth;
            }
            
            // Slots beyond the last tool, such as the empty end of the final page, return -1 and
            // are not hit.
            if (selectedIndex + (ActivePage * ToolsPerPage) >= Tools.Count)
            {
                return -1;
            }
            

            // Converts the slot on the page to a collection index. Slot 1 on page 2 at 4 per page
            // is tool 9.
            return selectedIndex + (ActivePage * ToolsPerPage);
        }

        /// <summary>
        /// Paints the background of the toolbar.
        /// </summary>
        /// <param name="graphic">The graphic.</param>
        /// <param name="gradientColor">The gradient color.</param>
        private void PaintBackground(Graphics graphic, InkColor gradientColor)
        {
            // Trimmed from the fill size so the fill stays inside a visible rounded border.
            int correction = 0;

            // correct the border size if is set so to ensure that there will be some
            // space between the gradient background and the border
            if (this.Focused)
            {
                if (this.BorderColorFocused != Color.Transparent && this.BorderColorFocused != Color.Empty && this.Radius > 0)
                {
                    correction = CBorderSize;
                }
            }
            else if (this.BorderColor != Color.Transparent && this.BorderColor != Color.Empty && this.Radius > 0)
            {
                correction = CBorderSize;
            }

            m_DrawingHelper.SetSmoothingMode(SmoothingMode.SmoothingModeHighQuality);
            // Only the corners away from the docked edge are rounded. Fill draws a plain rectangle
            // with radius 0, and Bottom keeps the full height because the bottom edge is open.
            switch (this.Dock)
            {
                case DockStyle.None:
                    m_DrawingHelper.FillRoundedRect(graphic, 
                        new Rectangle(0, 0, this.Width - correction, this.Height - correction),
                        Radius, gradientColor, Color.Transparent, 1, BackgroundFillDirection);
                    break;

                case DockStyle.Fill:
                    m_DrawingHelper.FillRoundedRect(graphic, 
                        new Rectangle(0, 0, this.Width, this.Height),
                        0, gradientColor, Color.Transparent, 1, BackgroundFillDirection);
                    break;

                case DockStyle.Bottom:
                    m_DrawingHelper.FillRoundedRectangleUpper(graphic, 
                        new Rectangle(0, 0, this.Width - correction, this.Height),
                        Radius, gradientColor, Color.Transparent, 1, BackgroundFillDirection);
                    break;

                case DockStyle.Top:
                    m_DrawingHelper.FillRoundedRectangleLower(graphic, 
                        new Rectangle(0, 0, this.Width - correction, this.Height - correction),
                        Radius, gradientColor, Color.Transparent, 1, BackgroundFillDirection);
                    break;

                case DockStyle.Left:
                    m_DrawingHelper.FillRoundedRectangleLeft(graphic, 
                        new Rectangle(0, 0, this.Width, this.Height), 
                        Radius, gradientColor, Color.Transparent, 1, BackgroundFillDirection);
                    break;

                case DockStyle.Right:
                    m_DrawingHelper.FillRoundedRectangleRight(graphic, 
                        new Rectangle(0, 0, this.Width - correction, this.Height - correction),
                        Radius, gradientColor, Color.Transparent, 1, BackgroundFillDirection);
                    break;
            }
        }

        /// <summary>
        /// Draws the border of the toolbar.
        /// </summary>
        /// <param name="graphic">The graphic.</param>
        /// <param name="borderColor">The border color.</param>
        private void DrawBorder(Graphics graphic, Color borderColor, int radius)
        {
            // Line thickness scales with vertical resolution: 1 px at 96 dpi, 2 px at 192 dpi.
            int lineSize = (int)(DetectResolution().Height * CBorderSize);
            Rectangle rc;
            Point[] flatPath;

            // The stroke is centred on the path. The rectangle is inset by half the line width so
            // the whole line stays inside the control.
            switch (this.Dock)
            {
                case DockStyle.None:
                    rc = new Rectangle(
                        lineSize / 2, lineSize / 2, this.Width - lineSize, this.Height - lineSize);
                    m_DrawingHelper.DrawRoundedRect(graphic, rc, Radius, borderColor, lineSize);
                    break;

                case DockStyle.Fill:
                    // A filled dock has no border.
                    break;

                case DockStyle.Bottom:
                    rc = new Rectangle(
                        (int)Math.Floor((float)lineSize / 2), (int)Math.Floor((float)lineSize / 2),
                        this.Width - lineSize, this.Height - lineSize);
                    // The radius is capped at half the height so the two corner arcs cannot
                    // overlap. With height 40, a radius of 30 is drawn as 20.
                    if (radius * 2 > Height)
                    {
                        flatPath = GetPath(rc, Dock, Height / 2);
                    }
                    else
                    {
                        flatPath = GetPath(rc, Dock, radius);
                    }
                    
                    m_DrawingHelper.DrawLines(
                        graphic, flatPath, borderColor, lineSize);
                    break;

                case DockStyle.Top:
                    rc = new Rectangle(
                        (int)Math.Floor((float)lineSize / 2), 0,
                        this.Width - (int)Math.Ceiling((float)lineSize / 2), 
                        this.Height - (int)Math.Ceiling((float)lineSize / 2));
                    if (radius * 2 > Height)
                    {
                        flatPath = GetPath(rc, Dock, Height / 2);
                    }
                    else
                    {
                        flatPath = GetPath(rc, Dock, radius);
                    }
                    
                    m_DrawingHelper.DrawLines(
                        graphic, flatPath, borderColor, lineSize);
                    break;

                case DockStyle.Left:
                    rc = new Rectangle(
                        (int)Math.Floor((float)lineSize / 2), (int)Math.Floor((float)lineSize / 2), 
                        this.Width, this.Height - lineSize);
                    // For side docks the cap uses the width, since the arcs run along the short
                    // edge.
                    if (radius * 2 > Width)
                    {
                        flatPath = GetPath(rc, Dock, Width / 2);
                    }
                    else
                    {
                        flatPath = GetPath(rc, Dock, radius);
                    }

                    m_DrawingHelper.DrawLines(
                        graphic, flatPath, borderColor, lineSize);
                    break;

                case DockStyle.Right:
                    rc = new Rectangle(
                        0, (int)Math.Floor((float)lineSize / 2), 
                        this.Width - lineSize, this.Height - lineSize);
                    if (radius * 2 > Width)
                    {
                        flatPath = GetPath(rc, Dock, Width / 2);
                    }
                    else 
                    {
                        flatPath = GetPath(rc, Dock, radius);
                    }
                    
                    m_DrawingHelper.DrawLines(
                        graphic, flatPath, borderColor, lineSize);
                    break;
            }
        }

        /// <summary>
        /// Builds an open polyline around three sides of the rectangle, leaving the docked edge
        /// without a line. Points are added in drawing order, so the sequence must not be
        /// rearranged.
        /// </summary>
        private Point[] GetPath(Rectangle rec, DockStyle aDockStyle, int aRadius)
        {
            List<Point> result = new List<Point>();
            int rad = aRadius;
            int x, y;
            // The switch reads this.Dock; the aDockStyle argument is not used.
            switch (this.Dock)
            {
                case DockStyle.Bottom:
                    // With radius 0 only the straight edge is added, so the docked side's end
                    // lines are missing and just the far edge is drawn.
                    if (rad > 0)
                    {
                        result.Add(new Point(rec.Left, rec.Bottom));
                        result.Add(new Point(rec.Left, rec.Top + rad));
                    
                        // Samples the upper-left quarter circle one pixel at a time. For rad 3 the
                        // points run from (left, top+3) to (left+3, top).
                        for (int horizontalDistance = -rad; horizontalDistance <= 0; horizontalDistance++)
                        {
                            x = rec.X + horizontalDistance + rad;
                            // The circle equation gives the height above the arc centre. The float
                            // cast applies after the integer product, so the square is computed in
                            // int.
                            y = rec.Y + rad - (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                    }
                    result.Add(new Point(rec.Left + rad, rec.Top));
                    result.Add(new Point(rec.Right - rad, rec.Top));
                    if (rad > 0)
                    {
                        for (int horizontalDistance = 0; horizontalDistance <= rad; horizontalDistance++)
                        {
                            x = rec.Right - rad + horizontalDistance;
                            y = rec.Y + rad - (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                        result.Add(new Point(rec.Right, rec.Top + rad));
                        result.Add(new Point(rec.Right, rec.Bottom));
                    }
                    break;
                case DockStyle.Top:
                    if (rad > 0)
                    {
                        result.Add(new Point(rec.Left, rec.Top));
                        result.Add(new Point(rec.Left, rec.Bottom - rad));

                        for (int horizontalDistance = -rad; horizontalDistance <= 0; horizontalDistance++)
                        {
                            x = rec.X + horizontalDistance + rad;
                            y = rec.Bottom - rad + (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                    }
                    result.Add(new Point(rec.Left + rad, rec.Bottom));
                    result.Add(new Point(rec.Right - rad, rec.Bottom));
                    if (rad > 0)
                    {
                        for (int horizontalDistance = 0; horizontalDistance <= rad; horizontalDistance++)
                        {
                            x = rec.Right - rad + horizontalDistance;
                            y = rec.Bottom - rad + (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                        result.Add(new Point(rec.Right, rec.Bottom - rad));
                        result.Add(new Point(rec.Right, rec.Top));
                    }
                    break;
                case DockStyle.Right:
                    if (rad > 0)
                    {
                        result.Add(new Point(rec.Left, rec.Top));
                        result.Add(new Point(rec.Right - rad, rec.Top));

                        for (int horizontalDistance = 0; horizontalDistance <= rad; horizontalDistance++)
                        {
                            x = rec.Right - rad + horizontalDistance;
                            y = rec.Y + rad - (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                    }
                    // The right edge is pushed out by half a scaled pixel. At a factor of 2 this
                    // adds 1 px.
                    result.Add(new Point(rec.Right + (int)(1 * Margins.ScaleFactor.Height) / 2, rec.Top + rad));
                    result.Add(new Point(rec.Right + (int)(1 * Margins.ScaleFactor.Height) / 2, rec.Bottom - rad));
                    if (rad > 0)
                    {
                        // The loop runs downward so the lower arc continues from the right edge
                        // back toward the left, keeping the polyline continuous.
                        for (int horizontalDistance = rad; horizontalDistance >= 0; horizontalDistance--)
                        {
                            x = rec.Right - rad + horizontalDistance;
                            y = rec.Bottom - rad + (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                        result.Add(new Point(rec.Right - rad, rec.Bottom));
                        result.Add(new Point(rec.Left, rec.Bottom));
                    }
                    break;
                case DockStyle.Left:
                    if (rad > 0)
                    {
                        result.Add(new Point(rec.Right, rec.Top));
                        result.Add(new Point(rec.Left + rad, rec.Top));

                        // Counts down so the top-left arc is traced from its top point toward the
                        // left edge.
                        for (int horizontalDistance = 0; horizontalDistance >= -rad; horizontalDistance--)
                        {
                            x = rec.X + horizontalDistance + rad;
                            y = rec.Y + rad - (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                    }
                    result.Add(new Point(rec.Left, rec.Top + rad));
                    result.Add(new Point(rec.Left, rec.Bottom - rad));
                    if (rad > 0)
                    {
                        for (int horizontalDistance = -rad; horizontalDistance <= 0; horizontalDistance++)
                        {
                            x = rec.X + horizontalDistance + rad;
                            y = rec.Bottom - rad + (int)Math.Round(Math.Sqrt((float)(rad * rad - horizontalDistance * horizontalDistance)));
                            result.Add(new Point(x, y));
                        }
                        result.Add(new Point(rec.Left + rad, rec.Bottom));
                        result.Add(new Point(rec.Right, rec.Bottom));
                    }
                    break;
                default:
                    // None and Fill have no path. DrawBorder never calls this method for those
                    // dock styles.
                    return null;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Detects the size of the border.
        /// </summary>
        /// <param name="border">The border.</param>
        /// <returns></returns>
        private float BorderSize(Border border)
        {
            SizeF res = DetectResolution();
            if (border == Border.Left || border == Border.Right)
            {
                return CBorderSize * res.Width;
            }

            if (border == Border.Top || border == Border.Bottom)
            {
                return CBorderSize * res.Height;
            }

            // Any other Border value has no thickness.
            return 0;
        }


        /// <summary>
        /// Detects the resolution.
        /// </summary>
        /// <returns></returns>
        private SizeF DetectResolution()
        {
            SizeF cInValue = this.CurrentAutoScaleDimensions;
            // 96 dpi is the 1.0 baseline, so 192 dpi gives 2.0 and 131 dpi gives about 1.36.
            return new SizeF(cInValue.Width/96, this.CurrentAutoScaleDimensions.Height/96);
        }
        
        /// <summary>
        /// Ensures that the selected index is within the limits of tool count
        /// </summary>
        private void EnsureSeelectedIndexInRange()
        {
            // With no tools the selection is cleared, since any non-negative index would be out of
            // range.
            if (this.Tools == null || this.Tools.Count < 1)
            {
                this.SelectedToolIndex = -1;
                return;
            }

            if (this.SelectedToolIndex >= this.Tools.Count)
            {
                // Falls back to the last tool. The setter still rejects it if that tool is
                // disabled, leaving the old index.
                this.SelectedToolIndex = Tools.Count - 1;
            }
        } 
        
        /// <summary>
        /// Handles the ToolCollection changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.EventArgs"/>
        /// instance containing the event data.
        /// </param>
        private void OnToolCollectionChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only changes in the number of tools can invalidate the selection.
            if (args.PropertyName.Equals("Count"))
            {
                this.EnsureSeelectedIndexInRange();
            }
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/>
        /// instance containing the event data.
        /// </param>
        private void OnChangedForeground(object sender, EventArgs e)
        {
            RedrawForeground();
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/>
        /// instance containing the event data.
        /// </param>
        private void OnChangedBackground(object sender, EventArgs e)
        {
            RedrawBackground();
        }

        private void OnKeyNavigationSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.m_bIgnoreKeyNavigationSettingsChange)
            {
                this.RedrawForeground();
            }
        }

        private void PaintToolsVertical(Graphics gr, int offset)
        {
            int length;
            int rem;
            int firstItemIndex;
            int correctToolHeight;
            byte radiusFactor;
            
            Rectangle toolRect = new Rectangle();
            // Resolution-scaled border thickness in whole pixels, used as the inset that keeps
            // tools off the border.
            radiusFactor = (byte) Math.Round(this.BorderSize(Border.Top));

            // This value is overwritten by every branch below.
            correctToolHeight = this.Height - radiusFactor;

            if (this.Dock == DockStyle.Top || this.Dock == DockStyle.Bottom)
            {
                correctToolHeight = this.Height - radiusFactor - Radius;
            }
            else if (this.Dock == DockStyle.Fill)
            {
                correctToolHeight = this.Height - radiusFactor;
            }
            else
            {
                // Without a docked side both ends are rounded, so twice the radius is reserved.
                correctToolHeight = this.Height - radiusFactor - Radius * 2;
            }

            length = correctToolHeight / ToolsPerPage;
            // Leftover pixels are given one each to the first tools. A height of 150 with 4 per
            // page gives 37 remaining 2, so tools of 38, 38, 37, 37.
            rem = correctToolHeight % ToolsPerPage;
            firstItemIndex = this.ActivePage * ToolsPerPage;

            // Only off Windows CE, and only for a parent of exactly 480×588 or 640×428. The flag
            // is passed to Render.
            bool isQvga = (Environment.OSVersion.Platform != PlatformID.WinCE) &&
                ((Parent.Width == 480 && Parent.Height == 588) || 
                (Parent.Width == 640 && Parent.Height == 428));
            Render render = new Render(this.DetectResolution(), AutoScaleImages, isQvga);
            render.Images = this.Images;

            // The offset shifts all tools by the animation displacement, so tools of the next page
            // slide in from the far end.
            int currentOffset = -offset;
            if (this.Dock != DockStyle.Fill)
            {
                currentOffset = currentOffset + Radius;
            }

            // While going back a page, painting starts one or more tools before the page so the
            // previous tools slide in from the top.
            if (offset < 0)
            {
                firstItemIndex = firstItemIndex + (offset / length) - 1;
                currentOffset = -offset + length * ((offset / length) - 1);
            }

            toolRect.Width = this.Width - radiusFactor;

            // First painter
            int i = firstItemIndex;
            // Keeps adding tools until the visible length is filled, which may be more than
            // ToolsPerPage while animating.
            while (currentOffset < correctToolHeight)
            {
                toolRect.X = 0;
                toolRect.Y = currentOffset;
                if (rem > 0)
                {
                    toolRect.Height = length + 1;
                    currentOffset = currentOffset + length + 1;
                }
                else
                {
                    toolRect.Height = length;
                    currentOffset = currentOffset + length;
                }

                rem--;

                if (i < this.Tools.Count && i >= 0)
                {
                    // Touch feedback takes priority over the selected and highlighted states for
                    // the same tool.
                    if (this.m_bShowCursorOnFirstTouch && this.m_nMouseDownItemIdx > -1 
                        && this.m_nMouseDownItemIdx == i)
                    {
                        this.DrawTouchFeedback(gr, toolRect, render, i);
                    }
                    else if (i == this.SelectedToolIndex)
                    {
                        if (this.DisplayCursor)
                        {
                            render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.Cursor, this.BackgroundFillDirection);
                        }

                        // When the selected tool is also highlighted by the keyboard, the
                        // highlighting cursor is drawn over the selection cursor.
                        if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                        {
                            render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex,
                                this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                        }
                        else
                        {
                        render.DrawTool(gr, toolRect, this.Tools[i].ImageSelectedIndex, 
                            this.Tools[i].FontSelected, this.Tools[i].ForeColorSelected, this.Tools[i]);
                    }
                }
                    else if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                    {
                        render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                        render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex,
                            this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                    }
                    else
                    {
                    render.DrawTool(gr, toolRect, this.Tools[i].ImageIndex, 
                        this.Tools[i].Font, this.Tools[i].ForeColor, this.Tools[i]);
                    }
                }
                else if (ContinuousScroll)
                {
                    // The count is rounded up to whole pages so the last page keeps its empty
                    // slots when wrapping. With 9 tools at 4 per page this gives 12.
                    int numberOfItems;
                    if (this.Tools.Count == (this.Tools.Count / this.ToolsPerPage) * this.ToolsPerPage)
                    {
                        numberOfItems = Tools.Count / this.ToolsPerPage * this.ToolsPerPage;
                    }
                    else
                    {
                        numberOfItems = (this.Tools.Count / this.ToolsPerPage + 1) * this.ToolsPerPage;
                    }

                    // Negative indices wrap to the end. -1 becomes 11 in the 12-slot example, an
                    // empty slot, so nothing is drawn there.
                    if (i < 0)
                    {
                        i = numberOfItems + i;
                    }

                    // i is reassigned here and the loop continues from the new value, so later
                    // tools follow on from the wrapped index.
                    if (i >= numberOfItems)
                    {
                        i = 0;
                    }

                    if (i < this.Tools.Count && i >= 0)
                    {
                        if (this.m_bShowCursorOnFirstTouch && this.m_nMouseDownItemIdx > -1 
                            && this.m_nMouseDownItemIdx == i)
                        {
                            this.DrawTouchFeedback(gr, toolRect, render, i);
                        }
                        else if (i == this.SelectedToolIndex)
                        {
                            if (this.DisplayCursor)
                            {
                                render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.Cursor, this.BackgroundFillDirection);
                            }

                            if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                            {
                                render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                                render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex,
                                    this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                            }
                            else
                            {
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageSelectedIndex, 
                                this.Tools[i].FontSelected, this.Tools[i].ForeColorSelected, this.Tools[i]);
                        }
                    }
                        else if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                        {
                            render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex, 
                                this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                        }
                        else
                        {
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageIndex, this.Tools[i].Font,
                                this.Tools[i].ForeColor, this.Tools[i]);
                        }
                    }
                }
                
                // draw separator
                if (toolRect.Y > radiusFactor && i != firstItemIndex)
                {
                    this.DrawSeparator(
                        gr, new Point(toolRect.X + (int)Math.Round(Margins.ScaleFactor.Height), toolRect.Y),
                        new Point(toolRect.X + this.Width - 2 * (int)Math.Round(Margins.ScaleFactor.Height), toolRect.Y));
                }
                
                i++;
            }
        }
        
        private void PaintToolsHorizontal(Graphics gr, int offset)
        {
            int length;
            int rem;
            int firstItemIndex;
            int correctToolWidth;
            byte radiusFactor;
            
            Rectangle toolRect = new Rectangle();
            radiusFactor = (byte) Math.Round(this.BorderSize(Border.Left));
            // Mirrors the vertical layout: the radius is subtracted once when one end is docked
            // and twice when neither end is.
            if (this.Dock == DockStyle.Right || this.Dock == DockStyle.Left)
            {
                correctToolWidth = this.Width - radiusFactor - Radius;
            }
            else if (this.Dock == DockStyle.Fill)
            {
                correctToolWidth = this.Width - radiusFactor;
            }
            else
            {
                correctToolWidth = this.Width - radiusFactor - Radius * 2;
            }

            length = correctToolWidth / ToolsPerPage;
            rem = correctToolWidth % ToolsPerPage;
            firstItemIndex = this.ActivePage * ToolsPerPage;
            bool isQvga = (Environment.OSVersion.Platform != PlatformID.WinCE) &&
                ((Parent.Width == 480 && Parent.Height == 588) || 
                (Parent.Width == 640 && Parent.Height == 428));

            Render render = new Render(this.DetectResolution(), AutoScaleImages, isQvga);
            render.Images = this.Images;

            int currentOffset = -offset;
            // With Right or Fill dock, tools start at the left edge. Otherwise they start after
            // the rounded left corner.
            if (this.Dock != DockStyle.Right && this.Dock != DockStyle.Fill)
            {
                currentOffset = currentOffset + Radius;
            }

            if (offset < 0)
            {
                firstItemIndex = firstItemIndex + (offset / length) - 1;
                currentOffset = -offset + length * ((offset / length) - 1);
            }

            toolRect.Height = this.Height - radiusFactor;

            // First painter
            int i = firstItemIndex;
            while (currentOffset < correctToolWidth)
            {
                toolRect.Y = 0;
                toolRect.X = currentOffset;
                if (rem > 0)
                {
                    toolRect.Width = length + 1;
                    currentOffset = currentOffset + length + 1;
                }
                else
                {
                    toolRect.Width = length;
                    currentOffset = currentOffset + length;
                }

                rem--;

                if (i < this.Tools.Count && i >= 0)
                {
                    if (this.m_bShowCursorOnFirstTouch && this.m_nMouseDownItemIdx > -1 
                        && this.m_nMouseDownItemIdx == i)
                    {
                        this.DrawTouchFeedback(gr, toolRect, render, i);
                    }
                    else if (i == this.SelectedToolIndex)
                    {
                        if (this.DisplayCursor)
                        {
                            render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.Cursor, this.BackgroundFillDirection);
                        }

                        if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                        {
                            render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex,
                                this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                        }
                        else
                        {

                        render.DrawTool(gr, toolRect, this.Tools[i].ImageSelectedIndex, 
                            this.Tools[i].FontSelected, this.Tools[i].ForeColorSelected, this.Tools[i]);
                    }
                    }
                    else if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                    {
                        render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                        render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex,
                            this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                    }
                    else
                    {
                    render.DrawTool(gr, toolRect, this.Tools[i].ImageIndex, this.Tools[i].Font,
                        this.Tools[i].ForeColor, this.Tools[i]);
                    }
                }
                else if (ContinuousScroll && Tools.Count!=0)
                {
                    int numberOfItems;
                    if (this.Tools.Count == (this.Tools.Count / this.ToolsPerPage) * this.ToolsPerPage)
                    {
                        numberOfItems = Tools.Count / this.ToolsPerPage * this.ToolsPerPage;
                    }
                    else
                    {
                        numberOfItems = (this.Tools.Count / this.ToolsPerPage + 1) * this.ToolsPerPage;
                    }

                    if (i < 0)
                    {
                        i = numberOfItems + i;
                    }

                    if (i >= numberOfItems)
                    {
                        i = 0;
                    }

                    if (i < this.Tools.Count && i >= 0)
                    {
                        if (this.m_bShowCursorOnFirstTouch && this.m_nMouseDownItemIdx > -1 
                            && this.m_nMouseDownItemIdx == i)
                        {
                            this.DrawTouchFeedback(gr, toolRect, render, i);
                        }
                        else if (i == this.SelectedToolIndex)
                        {
                            if (this.DisplayCursor)
                            {
                                render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.Cursor, this.BackgroundFillDirection);
                            }

                            if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                            {
                                render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                                render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex,
                                    this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                            }
                            else
                            {

                            render.DrawTool(gr, toolRect, this.Tools[i].ImageSelectedIndex, 
                                this.Tools[i].FontSelected, this.Tools[i].ForeColorSelected, this.Tools[i]);
                        }
                    }
                        else if (this.KeyNavigation.KeyNavigation && i == this.KeyNavigation.HighlightedToolIndex && this.m_KeyNavigationStarted)
                        {
                            render.DrawCursor(gr, this.m_DrawingHelper, toolRect, this.KeyNavigation.HighlightingCursor, this.BackgroundFillDirection);
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageHighlightedIndex, 
                                this.Tools[i].FontHighlighted, this.Tools[i].ForeColorHighlighted, this.Tools[i]);
                        }
                        else
                        {
                            render.DrawTool(gr, toolRect, this.Tools[i].ImageIndex, this.Tools[i].Font,
                                this.Tools[i].ForeColor, this.Tools[i]);
                        }
                    }
                }

                // draw seperator
                if (toolRect.X > radiusFactor && i != firstItemIndex)
                {
                    this.DrawSeparator(
                        gr, new Point(toolRect.X, toolRect.Y + (int)Math.Round(Margins.ScaleFactor.Height)),
                        new Point(toolRect.X, toolRect.Y + this.Height - 2 * (int)Math.Round(Margins.ScaleFactor.Height)));
                }

                i++;
            }
        }

        /// <summary>
        /// Repaints synchronously for each frame, so the UI thread is busy until the page has moved
        /// by the full length.
        /// </summary>
        private void AnimateRight(int steps, int length)
        {
            // Example: width 240 and 10 steps give 24 px per frame at factor 1, or 48 px at factor
            // 2.
            int singleLength = length / steps;

            if (this.Orientation == Orientation.Horizontal)
            {
                singleLength = (int) (singleLength * Margins.ScaleFactor.Width);
            }
            else
            {
                singleLength = (int) (singleLength * Margins.ScaleFactor.Height);
            }

            // The displacement is reset before and after the loop so normal paints use no offset.
            m_nOffset = 0;
            while (m_nOffset < length)
            {
                DirtyForeground = true;
                Refresh();
                m_nOffset = m_nOffset + singleLength;
            }

            m_nOffset = 0;
            // Raising the page after the last one is allowed. Draw wraps or clamps it on the next
            // paint.
            ActivePage++;
        }

        private void AnimateLeft(int steps, int length)
        {
            int singleLength = length / steps;

            if (this.Orientation == Orientation.Horizontal)
            {
                singleLength = (int) (singleLength * Margins.ScaleFactor.Width);
            }
            else
            {
                singleLength = (int) (singleLength * Margins.ScaleFactor.Height);
            }

            m_nOffset = 0;
            // Uses the absolute value because the offset grows negative toward the previous page.
            while (Math.Abs(m_nOffset) < length)
            {
                DirtyForeground = true;
                Refresh();
                m_nOffset = m_nOffset - singleLength;
            }

            m_nOffset = 0;
            ActivePage--;
	    }

        /// <summary>
        /// Draws the selected tool by displaying the cursor and using the selected
        /// image.
        /// </summary>
        /// <param name="gr">The G.</param>
        /// <param name="aRect">A rect.</param>
        /// <param name="aRender">A render.</param>
        /// <param name="aTouchedToolIndex">Index of a touched tool.</param>
        private void DrawTouchFeedback(Graphics gr, Rectangle aRect, Render aRender, int aTouchedToolIndex)
        {
            // Draws the touched tool the same way as a selected tool, including the cursor,
            // whatever DisplayCursor is set to.
            aRender.DrawCursor(gr, this.m_DrawingHelper, aRect, this.Cursor, this.BackgroundFillDirection);
            aRender.DrawTool(gr, aRect, Tools[aTouchedToolIndex].ImageSelectedIndex,
                this.Tools[aTouchedToolIndex].FontSelected, this.Tools[aTouchedToolIndex].ForeColorSelected, this.Tools[aTouchedToolIndex]);
        }

        /// <summary>
        /// Draws the separator.
        /// </summary>
        /// <param name="gr">The gr.</param>
        /// <param name="startP">The start P.</param>
        /// <param name="endP">The end P.</param>
        private void DrawSeparator(Graphics gr, Point startP, Point endP)
        {
            // Turning separators off hides them but keeps the tool positions unchanged.
            if (!this.ShowToolsSeparators)
            {
                return;
            }

            float width;
            // The pen width follows the scale factor on the axis across the line, so it is 2 px at
            // 192 dpi.
            if (this.Orientation == Orientation.Horizontal)
            {
                width = Margins.ScaleFactor.Width;
            }
            else
            {
                width = Margins.ScaleFactor.Height;
            }

            // A new pen is created and disposed for each separator, so no drawing resource
            // outlives the call.
            Pen separatorPen = new Pen(this.ToolsSeparatorColor, width);
            try
            {
                gr.DrawLine(separatorPen, startP.X, startP.Y, endP.X, endP.Y);
	        }
            finally
            {
                if (separatorPen != null)
                {
                    separatorPen.Dispose();
                }
            }
        }
        #endregion
    }
}
