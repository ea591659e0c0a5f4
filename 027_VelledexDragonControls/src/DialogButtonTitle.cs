/*
 * Extends the back-button title with a second button in the title panel. The button's caption is
 * exposed through ButtonName, and a click navigates to a new Page through the navigation service.
 * The back button and the shifted title labels come from the base constructor, which runs first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Navigation;
using EvreRex.TransparentControls;


namespace Velledex.Dragon.Controls
{
    public class DialogButtonTitle : DialogBackTitle, IDialogButtonTitle
	{
        /// <summary>
        /// Reads and writes the button caption directly. The constructor's placeholder text stays
        /// until this is set.
        /// </summary>
        public String ButtonName
        {
            get { return _button.Text; }
            set { _button.Text = value; }
        }

        private readonly TVistaButton _button;
        private System.ComponentModel.IContainer components = null;
        

        #region Constructors


        public DialogButtonTitle(Control parent)
            : base(parent)
		{
            // This must be assigned here because the field is readonly. It is created before
            // InitializeComponent, which does not touch it.
            _button = new TVistaButton();
            InitializeComponent();

            _button.BackColor = Color.Transparent;
			_button.GradientBackground.Color1 = Color.Black;
            _button.GradientBackground.Color2 = Color.Gray;
            _button.GradientBackground.Color3 = Color.Gray;
            _button.GradientBackground.Color4 = Color.Black;
            _button.Font = WindowManagement.VelledexArial12Bold;
			_button.ForeColor = Color.WhiteSmoke;
			// The button is fixed at x 300, 3 pixels below the major title's top, which is y 15
			// with the base layout. At 82 wide it spans x 300 to 382, inside the area the base
			// gave the title labels.
			_button.Location = new System.Drawing.Point(300, _titleMajor.Location.Y + 3);
			_button.Name = "_button";
			_button.Size = new System.Drawing.Size(82, 64);
			_button.TabIndex = 6;
            _button.StretchImage = false;
            _button.TextAlignment = Constants.Left;
            _button.ImageAlignment = Constants.BottomLeft; 
            _button.Text = "TBD";
			_button.TextMarginLeft = 20;
            _button.TextMarginBottom = 7;
			_button.Click += ButtonOnClick;

			TitlePanel.Controls.Add(_button);
		}


        #endregion

        /// <summary>
        /// The handler is static, so it does the same thing whichever instance was clicked. Each
        /// click creates a new Page.
        /// </summary>
        private static void ButtonOnClick(object sender, EventArgs eventArgs)
		{
            NavigationService.Navigation.Navigate(new Page());
		}



        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Designer Code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }

        #endregion

        #region ITitle Members

        Size IDialogTitle.Size
        {
            get { return Size; }
        }

        Point IDialogTitle.Location
        {
            get { return Location; }
            set { Location = value; }
        }

        #endregion
    }
}
