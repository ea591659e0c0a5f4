/*
 * Builds a fixed-height title strip across the top of a parent control: a textured panel, a help
 * button at its right edge and a thin border line along its bottom. The constructor sizes the
 * strip from the parent's width and attaches it to the parent itself. Display stores the caller's
 * dictionary and hands display work to a new presenter. A click on the help button is re-raised as
 * HelpButtonClickedEvent with the title, not the button, as sender.
 */
using EvreRex.Common.Layout;
using EvreRex.TransparentControls;
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Controls.Presenters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Velledex.Dragon.Controls
{
    public class DialogTitle : UserControl, IDialogTitle
    {
        #region Events

        /// <summary>
        /// Raised from _helpButton_Click with this control as sender and the button's EventArgs
        /// passed through.
        /// </summary>
        public event EventHandler HelpButtonClickedEvent;

        #endregion Events

        #region Fields

        private IContainer components = null;
        /// <summary>
        /// 93 is the 88-pixel area above the border line plus the line's 5-pixel height (placed at
        /// y=88).
        /// </summary>
        public const int TitleHeight = 93;

        protected readonly TPanel TitlePanel;
        protected readonly TImageButton HelpButton;
        protected IDialogTitlePresenter Presenter;

        #endregion Fields

        #region Construction/Destruction

        /// <summary>
        /// parent must be non-null, since its Width is read and the new control adds itself to
        /// parent.Controls, so callers must not add it again.
        /// </summary>
        protected DialogTitle(Control parent)
        {
            InitializeComponent();

            ResourceManager resources = new ComponentResourceManager(typeof(DialogTitle));

            this.SuspendLayout();
            this.Location = new Point(0, 0);
            // The width is copied from the parent once, at construction.
            this.Size = new Size(parent.Width, TitleHeight);

            TitlePanel = new TPanel();
            TitlePanel.BackgroundImage = (Bitmap)resources.GetObject("TexturedBG_620x480");
            // HelpButton is added first, so it is Controls[0] and the border panel is Controls[1],
            // an index the button sizing below depends on.
            TitlePanel.Controls.Add(HelpButton = new TImageButton());
            TitlePanel.Controls.Add(new TPanel()
            {
                BackColor = Color.Transparent,
                BackgroundImage = (Bitmap)resources.GetObject("Title_Bottom_Border"),
                Location = new Point(0, 88),
                Name = "_separationLineBottom",
                Size = new Size(this.Width, 5),
                StretchBackground = false
            });
            TitlePanel.Location = new Point(0, 0);
            TitlePanel.Name = "_titlePanel";
            TitlePanel.Size = this.Size;
            TitlePanel.StretchBackground = false;

            // With a 5-pixel border this gives 93 x 88, so the button fills the height above the
            // line without covering it.
            HelpButton.Size = new Size(TitleHeight, TitleHeight - TitlePanel.Controls[1].Size.Height);
            // Right-aligns the button, e.g. a 620-wide parent puts it at x = 620 - 93 = 527.
            HelpButton.Location = new Point(this.Size.Width - HelpButton.Size.Width, 0);
            HelpButton.Name = "_helpButton";
            HelpButton.TabIndex = 1;
            HelpButton.Text = "";
            HelpButton.ImageResxNormal = "Help_32x32.png";
            HelpButton.ImageResxPressed = "Help_Blue_32x32.png";
            HelpButton.ImageAlignment = Alignment.MiddleCenter;

            // Starts hidden and is shown only through HelpVisible.
            HelpButton.Visible = false;
            HelpButton.Click += new EventHandler(_helpButton_Click);

            Controls.Add(TitlePanel);
            parent.Controls.Add(this); // NOTE: Care should be taken when removeing the DialogTitle from the client control. It encapsulates the HelpButton Click event handler.
            this.ResumeLayout(false);
        }

        private void _helpButton_Click(object sender, EventArgs e)
        {
            // Reading the event into a local first keeps the null check and the call on the same
            // delegate if a handler unsubscribes in between.
            EventHandler handler = HelpButtonClickedEvent;
            if (handler != null)
                handler(this, e);
        }
        
        #endregion Construction/Destruction

        #region Methodss

        /// <summary>
        /// Display the Dialog title.
        /// </summary>
        /// <param name="dataSource">A dictionary which contains the Title and IHelpText to be displayed.</param>
        public virtual void Display(IDictionary<string, object> dataSource)
        {
            // Assigned before the presenter is built so DataSource is already set when
            // Presenter.Display runs.
            DataSource = dataSource;

            // Each call builds a fresh presenter, replacing any previous one.
            Presenter = new DialogTitlePresenter(this);
            Presenter.Display();
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DialogTitle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "DialogTitle";
            this.ResumeLayout(false);

        }

        #endregion

        #endregion Methodss

        #region Properties

        public IDictionary<string, object> DataSource { get; protected set; }

        /// <summary>
        /// Passes straight through to the help button's Visible flag.
        /// </summary>
        public bool HelpVisible { get { return HelpButton.Visible; } set { HelpButton.Visible = value; } }

        Size IDialogTitle.Size { get { return Size; } }
        
        /// <summary>
        /// Explicit implementation lets interface users move the title, while its Size stays
        /// read-only through the interface.
        /// </summary>
        Point IDialogTitle.Location { get { return Location; } set { Location = value; } }

        #endregion Properties
    }
}
