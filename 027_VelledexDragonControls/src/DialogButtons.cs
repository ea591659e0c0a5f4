using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Velledex.Dragon.Controls.Interface;

using System.Windows.Forms;

using EvreRex.TransparentControls;

using EvreRex.Common.Layout;

///
/// \class DialogButtons
/// \brief Class that defines the base layout for all dialog buttons.
/// \extends Usercontrol to implement consistent shared functionality for dialog buttons
namespace Velledex.Dragon.Controls
{
    public abstract partial class DialogButtons : UserControl, IDialogButtons
    {
        #region Delegates / Events 

        public event EventHandler OkButtonClick;
        public event EventHandler CancelButtonClick;
        public event EventHandler DiscardButtonClick;
        public event EventHandler SendButtonClick;
        public event EventHandler YesButtonClick;
        public event EventHandler NoButtonClick;
        public event EventHandler NavigateUp;

        public event EventHandler Custom0ButtonClick;
        public event EventHandler Custom1ButtonClick;
        public event EventHandler Custom2ButtonClick;
        public event EventHandler Custom3ButtonClick;

        #endregion Delegates / Events 

        #region Variables

        /// <summary>
        /// Fixed bar height in pixels. The constructor uses it to anchor the bar to the parent's
        /// bottom edge, so a parent 272 high puts the bar at y = 196.
        /// </summary>
        public const int ButtonHeight = 76; //!< the height of the buttons
        protected readonly TPanel _separationLineTop;

        #endregion Variables
                
        #region Constructors

        #region Constructors Test

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogButtons"/> class.
        /// </summary>
        /// <param name="parent">The parent control.</param>
        public DialogButtons(Control parent):base()
        {
            InitializeComponent();

            ComponentResourceManager resources = new ComponentResourceManager(typeof(DialogButtons));
            _separationLineTop = new TPanel();
            // Layout is suspended while children are sized and added. ResumeLayout(false) at the
            // end resumes it without forcing an immediate layout pass.
            SuspendLayout();
            
            // Width and position are read from parent once, at construction, so parent must be
            // non-null and already sized. Later parent resizes are not followed.
            this.Size = new System.Drawing.Size(parent.Width, ButtonHeight);
            this.Location = new System.Drawing.Point(0, parent.Size.Height - ButtonHeight);

            // The panel starts at y = 1, under the 2-pixel top border. Buttons the subclass adds
            // go inside it, so HideButtons hides them all while the border stays.
            _buttonPanel = new TPanel() { Location = new System.Drawing.Point(0, 1), Name = "_buttonPanel", Size = new System.Drawing.Size(this.Width, this.Height) };
            // Only created and sized here; the subclass positions it and adds it to _buttonPanel.
            _seperator1 = new TPanel() { BackColor = System.Drawing.Color.Black, Name = "_middlePanel", Size = new System.Drawing.Size(1, this.Height) };

            _separationLineTop.BackColor = System.Drawing.Color.Transparent;
            _separationLineTop.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("Buttons_Top_Border")));
            _separationLineTop.Location = new System.Drawing.Point(0, 0);
            _separationLineTop.Name = "_separationLineTop";
            _separationLineTop.Size = new System.Drawing.Size(this.Width, 2);
            // The border image is drawn at its own size rather than stretched to the bar width.
            _separationLineTop.StretchBackground = false;

            // Added before _buttonPanel so it sits in front in the z-order, keeping the border
            // visible where the two overlap at y = 1.
            this.Controls.Add(_separationLineTop);

            this.Controls.Add(_buttonPanel);

            // The bar attaches itself to parent, so callers only construct it.
            parent.Controls.Add(this);

            ResumeLayout(false);
        }

        #endregion Constructors

        #endregion Constructors
        
        #region Event Handler

        //! Event handler to capture and reroute OnClick() events
        protected void OkClick(object sender, EventArgs e) { 
            // Every handler here raises its event with this bar as sender, not the pressed button,
            // and with null EventArgs, so subscribers must not read e. Nothing is raised when no
            // one has subscribed.
            if (OkButtonClick != null) { OkButtonClick(this, null); } 
        }

        //! Event handler to capture and reroute OnClick() events
        protected void CancelClick(object sender, EventArgs e) {
            if (CancelButtonClick != null) { CancelButtonClick(this, null); } 
        }

        //! Event handler to capture and reroute OnClick() events
        protected void SendClick(object sender, EventArgs e) { 
            if (SendButtonClick != null) { SendButtonClick(this, null); } 
        }

        //! Event handler to capture and reroute OnClick() events
        protected void DiscardClick(object sender, EventArgs e) { 
            if (DiscardButtonClick != null) { DiscardButtonClick(this, null); } 
        }

        //! Event handler to capture and reroute OnClick() events
        protected void NoClick(object sender, EventArgs e)
        {
            if (NoButtonClick != null) { NoButtonClick(this, null); }
        }

        //! Event handler to capture and reroute OnClick() events
        protected void YesClick(object sender, EventArgs e)
        {
            if (YesButtonClick != null) { YesButtonClick(this, null); }
        }

        //! Event handler to capture and reroute OnClick() events
        protected void Custom0Click(object sender, EventArgs e)
        {
            if (Custom0ButtonClick != null) { Custom0ButtonClick(this, null); }
        }

        //! Event handler to capture and reroute OnClick() events
        protected void Custom1Click(object sender, EventArgs e)
        {
            if (Custom1ButtonClick != null) { Custom1ButtonClick(this, null); }
        }

        //! Event handler to capture and reroute OnClick() events
        protected void Custom2Click(object sender, EventArgs e)
        {
            if (Custom2ButtonClick != null) { Custom2ButtonClick(this, null); }
        }

        //! Event handler to capture and reroute OnClick() events
        protected void Custom3Click(object sender, EventArgs e)
        {
            if (Custom3ButtonClick != null) { Custom3ButtonClick(this, null); }
        }
        #endregion Event Handler

        #region Properties

        //! Property's get method is used to get this control's size
        //! Property's set method is used to set this control's size
        public new System.Drawing.Size Size
        {
            // Size and Location hide the base members rather than override them. Both forward to
            // base, so behaviour is the same whether called through this type or through Control.
            get{ return base.Size; }
            set{ base.Size = value; }
        }

        //! Property's get method is used to get this control's location
        //! Property's set method is used to set this control's location
        public new System.Drawing.Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        #endregion Properties

        #region Methods

        //! A method that allows the control to disabled one or all buttons
        public abstract void DisableButton(ButtonEffected button);

        //! A method that allows the control to enable one or all buttons
        public abstract void EnableButton(ButtonEffected button);

        //! A method that allows the control to hide one or all buttons
        public abstract void HideButton(ButtonEffected button);

        //! A method that allows the control to show one or all buttons
        public abstract void ShowButton(ButtonEffected button);

        public abstract void ConfigureCustomButtons(List<string> Buttons);

        /// <summary>
        /// Builds a flat, square-cornered, left-aligned button. Only whether borderColor is
        /// Transparent matters: any other value gives the same white 1-pixel border in every state.
        /// </summary>
        protected TVistaButton CreateButton(Color borderColor, string name, string text, int textMargin, System.Drawing.Size size, System.Drawing.Point location)
        {
            // Normal, focused and disabled backgrounds share the same dark gray and only the
            // pressed state differs, so disabling alone leaves a button looking unchanged. The
            // Yes/No/Cancel bar dims it with a cover panel instead.
            TVistaButton _button = new TVistaButton()
                {   
                    BorderColor = Color.Transparent,
                    BorderWidth = 0, 
                    FocusIndicationEnabled = false,
                    Font = new Font("Arial", 18, FontStyle.Bold),
                    GradientBackground = { Color1 = Color.DarkGray, Color2 = Color.DarkGray, Color3 = Color.DarkGray, Color4 = Color.DarkGray },
                    GradientBackgroundDisabled = { Color1 = Color.DarkGray, Color2 = Color.DarkGray, Color3 = Color.DarkGray, Color4 = Color.DarkGray },
                    GradientBackgroundFocused = { Color1 = Color.DarkGray, Color2 = Color.DarkGray, Color3 = Color.DarkGray, Color4 = Color.DarkGray },
                    GradientBackgroundPressed = { Color1 = Color.FromArgb(140, 140, 140), Color2 = Color.FromArgb(140, 140, 140), Color3 = Color.FromArgb(140, 140, 140), Color4 = Color.FromArgb(140, 140, 140) },
                    Location = location,
                    Name = name,
                    Radius = 0, 
                    Size = size, 
                    Text = text,
                    TextAlignHorizontal = StringAlignment.Near,
                    TextMarginLeft = textMargin
                                        
                };
                if (borderColor != Color.Transparent)
                {
                    _button.BorderColor = Color.White;
                    _button.BorderColorDisabled = Color.White;
                    _button.BorderColorFocused = Color.White;
                    _button.BorderColorPressed = Color.White;
                    _button.BorderWidth = 1;
                }
            return _button;
        
        }

        /// <summary>
        /// Same as the overload above, plus an icon taken by resource name and placed at
        /// iconLocation.
        /// </summary>
        protected TVistaButton CreateButton(Color borderColor, string name, string text, int textMargin,
            System.Drawing.Size size, System.Drawing.Point location,
            string iconName, System.Drawing.Point iconLocation)
        {
            TVistaButton _button = new TVistaButton() {  
                BorderColor = Color.Transparent, 
                BorderWidth = 0, 
                FocusIndicationEnabled = false, 
                Font = new Font("Arial", 18, FontStyle.Bold), 
                GradientBackground = { Color1 = Color.DarkGray, Color2 = Color.DarkGray, Color3 = Color.DarkGray, Color4 = Color.DarkGray }, 
                GradientBackgroundDisabled = { Color1 = Color.DarkGray, Color2 = Color.DarkGray, Color3 = Color.DarkGray, Color4 = Color.DarkGray }, 
                GradientBackgroundFocused = { Color1 = Color.DarkGray, Color2 = Color.DarkGray, Color3 = Color.DarkGray, Color4 = Color.DarkGray }, 
                GradientBackgroundPressed = { Color1 = Color.FromArgb(140, 140, 140), Color2 = Color.FromArgb(140, 140, 140), Color3 = Color.FromArgb(140, 140, 140), Color4 = Color.FromArgb(140, 140, 140) }, 
                IconPosition = iconLocation,
                ImageResxIcon = iconName, 
                Location = location, 
                Name = name, 
                Radius = 0, 
                Size = size, 
                Text = text, 
                TextAlignHorizontal = StringAlignment.Near, 
                TextMarginLeft = textMargin
            };
            if (borderColor != Color.Transparent)
            {
                _button.BorderColor = Color.White;
                _button.BorderColorDisabled = Color.White;
                _button.BorderColorFocused = Color.White;
                _button.BorderColorPressed = Color.White;
                _button.BorderWidth = 1;
            }
            return _button;
        }

        /// <summary>
        /// Hides the buttons.
        /// </summary>
        public void HideButtons()
        {
            // Hides every button at once by hiding their container. The per-button enabled and
            // hidden state is left as it is.
            _buttonPanel.Hide();
        }

        /// <summary>
        /// Shows the buttons.
        /// </summary>
        public void ShowButtons()
        {
            _buttonPanel.Show();
        }

        #endregion Methods
                     
    }
}
