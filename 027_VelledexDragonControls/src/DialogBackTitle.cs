/*
 * Adds a back button to the left of the major/minor title pair. The constructor builds the button,
 * puts it in the title panel and shifts both title labels right by the button's width, so the
 * labels start where the button ends. Clicking the button asks the navigation service to go back.
 * The IDialogTitle members pass through to the control's own size and location.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Navigation;
using EvreRex.TransparentControls;


namespace Velledex.Dragon.Controls
{
    public class DialogBackTitle : DialogMajorMinorTitle, IDialogBackTitle
	{
        private System.ComponentModel.IContainer components = null;
        
		public DialogBackTitle(Control parent)
			: base(parent)
		{
            // After construction, only the title panel's control collection holds this button. No
            // field keeps it and the click handler is static, so nothing here touches it again.
            TImageButton button = new TImageButton();
            InitializeComponent();

			button.BackColor = Color.Transparent;
			button.Font = WindowManagement.VelledexArial12Bold;
			button.ForeColor = Color.WhiteSmoke;
			// The button sits 3 pixels below the major title's top. The base constructor puts that
			// title at y 12, so the button lands at (3, 15).
			button.Location = new System.Drawing.Point(3, _titleMajor.Location.Y + 3);
			button.Name = "_imageButton";
			button.Size = new System.Drawing.Size(82, 64);
			button.TabIndex = 6;
			button.StretchImage = false;
            button.TextAlignment = Constants.Left;
            button.ImageAlignment = Constants.BottomLeft; 
			button.Text = "Back";
			button.TextMarginLeft = 20;
            button.TextMarginBottom = 7;
			button.ImageResxNormal = "BackButtonX_82x64.png";
		    button.ImageResxPressed = "BackButtonX_82x64.png";
			button.Click += ImageButtonOnClick;

			// Both labels start at x 82, which is the button width, and fill the rest of a
			// 480-pixel row: 480 - 82 = 398 wide. Display in the base class later resets their
			// widths from Width and HelpVisible but keeps these x offsets.
			_titleMajor.Location = new System.Drawing.Point(button.Size.Width, _titleMajor.Location.Y);
			_titleMajor.Size = new System.Drawing.Size(480 - _titleMajor.Location.X, _titleMajor.Size.Height); 

			_titleMinor.Location = new System.Drawing.Point(button.Size.Width, _titleMinor.Location.Y);
			_titleMinor.Size = new System.Drawing.Size(480 - _titleMinor.Location.X, _titleMinor.Size.Height); 

			TitlePanel.Controls.Add(button);
		}

		private static void ImageButtonOnClick(object sender, EventArgs eventArgs)
		{
			NavigationService.Navigation.GoBack();
		}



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


    }
}
