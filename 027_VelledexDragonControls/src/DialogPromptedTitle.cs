using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using EvreRex.TransparentControls;
using EvreRex.Common.Layout;
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Controls.Presenters;    

namespace Velledex.Dragon.Controls
{
    /// <summary>Dialog promted title.</summary>
    public class DialogPromptedTitle : DialogTitle, IDialogPromptedTitle 
    {
        #region members
        /// <summary>Gets or sets the prompt.</summary>
        public String Prompt { get { return _prompt.Text; } set { _prompt.Text = value; } }

        /// <summary>
        /// Created once in the constructor and never replaced; Prompt reads and writes its Text
        /// directly.
        /// </summary>
        readonly TLabel _prompt;        
        #endregion

        #region Component Designer generated code         

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary>Initializes a new instance of the <see cref="DialogPromptedTitle"/> class.</summary>
        /// <param name="parent">The parent.</param>
        public DialogPromptedTitle(Control parent) : base(parent)
        {
            _prompt = new TLabel();

            InitializeComponent();  

            // Transparent so the title panel's background shows behind the prompt.
            _prompt.BackColor = Color.Transparent;

            // prompt
            _prompt.Font = new Font("Tahoma", 18F, FontStyle.Bold);
            _prompt.ForeColor = Color.Black;
            _prompt.Location = new Point(0, 12);
            _prompt.TextAlignment = Alignment.MiddleLeft;
            _prompt.MarginLeftRight = 10;
            _prompt.Name = "_prompt";
            // Width is read once here and leaves the help button's width free; e.g. a 480-wide
            // title with a 60-wide help button gives a 420-wide label. Later resizes of the title
            // do not update it.
            _prompt.Size = new Size(this.Width - this.HelpButton.Size.Width, 70);
            _prompt.Text = string.Empty;
            // Wrapped lines stay inside the fixed 70-pixel height set above; the label does not
            // grow.
            _prompt.WrapperMode = EvreRex.Common.TextRenderer.TextWrappingModes.Auto;

            // Hosted in the title panel rather than in this control, so its Location is relative
            // to the panel.
            TitlePanel.Controls.Add(this._prompt);
        }

        /// <summary>Shows this instance.</summary>
        public override void Display(IDictionary<string, object> dataSource)
        {
            // Set before the presenter is built so it reads this call's data; each call creates a
            // fresh presenter.
            DataSource = dataSource;
            Presenter = new DialogPromptedTitlePresenter(this);
            Presenter.Display();
        }


        #region Component Designer generated code
        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent()
        {

            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Dpi;           
        }


        /// <summary>
        /// Explicit interface members expose the base control's Size (read-only) and Location
        /// through IDialogTitle.
        /// </summary>
        Size IDialogTitle.Size
        {
            get
            {
                return base.Size;
            }
        }

        Point IDialogTitle.Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }
        #endregion





    }



}
