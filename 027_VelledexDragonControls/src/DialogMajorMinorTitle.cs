/*
 * Shows a dialog title either as a major and minor label pair or as one scrollable text viewer
 * that covers the control. The constructor creates and styles all three children and adds them to
 * the title panel. Display then gives the data source to a new presenter, runs it, and decides
 * which children are visible and how wide they are. FullTitleScrollable and TitleMinorHighlight
 * only take effect on the next Display call, which reads them after the presenter has run.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common.Layout;
using EvreRex.TransparentControls;
using EvreRex.TextViewer;
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Controls.Presenters;


namespace Velledex.Dragon.Controls
{
	public class DialogMajorMinorTitle : DialogTitle, IDialogMajorMinorTitle
	{
		#region Properties

		public string TitleMajor
		{
			get { return _titleMajor.Text; }
            set { _titleMajor.Text = value; }
		}

		public string TitleMinor
        {
            get { return _titleMinor.Text; }
            set { _titleMinor.Text = value; }
		}

		/// <summary>
		/// The value is only stored here. Display applies it by painting the minor label's
		/// background, so setting it alone changes nothing on screen.
		/// </summary>
		public bool TitleMinorHighlight
        {
            get { return _titleMinorHighlight; }
            set { _titleMinorHighlight = value; }
    	}

		/// <summary>
		/// The value is only stored here. Display switches to the scrollable view when this is true
		/// and ScrollableTitle is not empty.
		/// </summary>
		public bool FullTitleScrollable
        {
            get { return _fullTitleScrollable; }
            set { _fullTitleScrollable = value; }
    	}

		public string ScrollableTitle
        {
            get { return _scrollableTitle.Text; }
            set { _scrollableTitle.Text = value; }
        }

		#endregion

		#region Members

        /// <summary>
        /// These are protected so derived titles can move and resize them after this constructor,
        /// as the back-button title does.
        /// </summary>
        protected readonly TLabel _titleMajor;
        protected readonly TLabel _titleMinor;
        protected readonly TextViewer _scrollableTitle;
        private bool _titleMinorHighlight = false;
        private bool _fullTitleScrollable = false;

        private System.ComponentModel.IContainer components = null;

        #endregion

        public DialogMajorMinorTitle(Control parent)
            : base(parent)
		{
            _titleMajor = new TLabel();
            _titleMinor = new TLabel();
            _scrollableTitle = new TextViewer();
            
            InitializeComponent();

			_titleMajor.BackColor = Color.Transparent;
			_titleMajor.Font = WindowManagement.VelledexArial18Bold;
			_titleMajor.ForeColor = WindowManagement.VelledexDarkGray;
			_titleMajor.Location = new System.Drawing.Point(0, 12);
			_titleMajor.TextAlignment = Velledex.Dragon.Controls.Constants.CenterLeft;
            _titleMajor.MarginLeftRight = 10;
			_titleMajor.Name = "_titleMajor";
			// Width here is whatever the base constructor left, minus the help button, so the
			// label stops short of that button. Display recomputes the width from HelpVisible.
			_titleMajor.Size = new System.Drawing.Size(Width - HelpButton.Size.Width, 37);
			_titleMajor.Text = "";
		    _titleMajor.AutoScroll = false;
			_titleMajor.WrapperMode = Velledex.Dragon.Controls.Constants.CenterWordWrap;
			
			_titleMinor.BackColor = Color.Transparent;
			_titleMinor.Font = WindowManagement.VelledexArial12;
			_titleMinor.ForeColor = WindowManagement.VelledexDimGray;
			_titleMinor.Location = new System.Drawing.Point(0, 52);
			_titleMinor.TextAlignment = Velledex.Dragon.Controls.Constants.CenterLeft;
            _titleMinor.MarginLeftRight = 15;
			_titleMinor.Name = "_titleMinor";
			_titleMinor.Size = new System.Drawing.Size(Width - HelpButton.Size.Width, 30);
			_titleMinor.Text = "";
			_titleMinor.WrapperMode = Velledex.Dragon.Controls.Constants.CenterWordWrap;

            _scrollableTitle.BackColor = Color.Transparent;
            _scrollableTitle.GradientBackground.Color1 = Color.Transparent;
            _scrollableTitle.GradientBackground.Color2 = Color.Transparent;
            _scrollableTitle.GradientBackground.Color3 = Color.Transparent;
            _scrollableTitle.GradientBackground.Color4 = Color.Transparent;
            _scrollableTitle.BorderColor = Color.Transparent;
            _scrollableTitle.Font = WindowManagement.VelledexArial18Bold;
            _scrollableTitle.ForeColor = WindowManagement.VelledexDarkGray;
            _scrollableTitle.TextAlignment = Alignment.TopLeft;
            _scrollableTitle.BorderStyle = BorderStyle.None;
            // The viewer covers the whole control from the origin. Display sizes it again.
            _scrollableTitle.Size = new System.Drawing.Size(this.Width, this.Height);
            _scrollableTitle.Location = new System.Drawing.Point(0, 0);
            _scrollableTitle.AutoScroll = true;
            _scrollableTitle.ScrollBarAnimationType = ScrollbarAnimationType.AlwaysVisible;
            _scrollableTitle.ScrollBarWidth = 5;


			TitlePanel.Controls.Add(_titleMajor);
			TitlePanel.Controls.Add(_titleMinor);
            TitlePanel.Controls.Add(_scrollableTitle);
		}

        public override void Display(IDictionary<string, object> dataSource)
        {
            // A new presenter is built on every call and runs before the checks below. Any text or
            // flags it sets are therefore what decide the mode.
            this.DataSource = dataSource;
            this.Presenter = new DialogMajorMinorTitlePresenter(this);
            this.Presenter.Display(); 
			
			// Both conditions are needed. If the flag is on but there is no scrollable text, the
			// normal labels are shown instead.
			if (_fullTitleScrollable && _scrollableTitle.Text != string.Empty)
            {
                // Show scrollable title
                _titleMajor.Hide();
                _titleMinor.Hide();
                _scrollableTitle.Show();

                // Resets the scroll position to the top each time the title is displayed.
                _scrollableTitle.OffsetY = 0;
                
                // Account for help button width
                if (HelpVisible)
                {
                    // Only the size changes here, and the scroll settings stay as the constructor
                    // or an earlier Display left them. For example, if Width were 480 and the help
                    // button 60 wide, the viewer would be 420 wide at full height.
                    _scrollableTitle.Size = new System.Drawing.Size(this.Width - HelpButton.Size.Width, this.Height);
                }
                else
                {
                    // Without the help button the viewer takes the full width and the scroll
                    // settings are applied again. This includes the black scrollbar colour, which
                    // only this branch sets.
                    _scrollableTitle.Size = new System.Drawing.Size(this.Width, this.Height);
                    _scrollableTitle.AutoScroll = true;
                    _scrollableTitle.ScrollBarAnimationType = ScrollbarAnimationType.AlwaysVisible;
                    _scrollableTitle.ScrollBarWidth = 5;
                    _scrollableTitle.ScrollBarColor = Color.Black;
                }
            }
            else
            {
                // Show normal title
                _titleMajor.Show();
                _titleMinor.Show();
                _scrollableTitle.Hide();

                // Account for help button width
                if (HelpVisible)
                {
                    // The heights stay fixed at 37 and 30. Only the width depends on whether the
                    // help button takes room on the right.
                    _titleMajor.Size = new System.Drawing.Size(this.Width - HelpButton.Size.Width, 37);
                    _titleMinor.Size = new System.Drawing.Size(this.Width - HelpButton.Size.Width, 30);
                }
                else
                {
                    _titleMajor.Size = new System.Drawing.Size(this.Width, 37);
                    _titleMinor.Size = new System.Drawing.Size(this.Width, 30);
                }
            }

            // This runs in both modes, so the minor label's background is set even while the label
            // is hidden.
            if (_titleMinorHighlight)
            {
                _titleMinor.BackColor = WindowManagement.VelledexDarkYellow;
            }
            else
            {
                _titleMinor.BackColor = Color.Transparent;
            }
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
