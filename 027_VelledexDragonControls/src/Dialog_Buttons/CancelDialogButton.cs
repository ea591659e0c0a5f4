using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using EvreRex.TransparentControls;
using EvreRex.Common.Layout;
using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Controls.Dialog_Buttons
{
    /// <summary>Cancel dialog button.</summary>
    public class CancelDialogButton : DialogButtons
    {
        /// <summary>The cancel button.</summary>
        protected readonly TVistaButton _buttonCancel;
        /// <summary>The button cancel cover panel.</summary>
        protected readonly TPanelVista _buttonCancelCoverPanel;
      
        #region Component Designer generated code
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>Initializes a new instance of the <see cref="CancelDialogButton"/> class.</summary>
        /// <param name="parent">The parent.</param>
        public CancelDialogButton(Control parent) : base(parent)
        {
            // The single button fills the whole bar, sized from Width and Height as they are at
            // construction and set 2 pixels down from the top.
            _buttonCancel =
                CreateButton(Color.White, "_buttonCancel", localresources.CancelButtonText, 130, new Size(Width, Height),
                             new Point(0, 2), "Cancel_X_32x32.png", new Point(220,20));
            this._buttonPanel.Controls.Add(this._buttonCancel);
            // Clicks are forwarded to the base CancelClick handler.
            _buttonCancel.Click += CancelClick;

            // Disabled look: a black panel at opacity 200 laid over the button. Its size is copied
            // from the button now, so it does not follow later resizes. Location (0, 0) is
            // relative to the button it is added to.
            _buttonCancelCoverPanel = new TPanelVista();
            _buttonCancelCoverPanel.Opacity = 200;
            _buttonCancelCoverPanel.Location = new Point(0, 0);
            _buttonCancelCoverPanel.Size = _buttonCancel.Size;
            _buttonCancelCoverPanel.BackColor = Color.Black;
        }



        /// <summary>Disables the button.</summary>
        /// <param name="button">The button.</param>
        public override void DisableButton(ButtonEffected button)
        {
            switch (button)
            {
                case ButtonEffected.Cancel:
                    // The Enabled check keeps Enabled and the cover in step. A disabled button
                    // always carries the cover, and disabling twice does not add it twice.
                    if (_buttonCancel.Enabled == true)
                    {
                        _buttonCancel.Enabled = false;
                        _buttonCancel.Controls.Add(_buttonCancelCoverPanel);
                    }
                    break;
                // This bar has only Cancel, so every other value is ignored.
                default:
                    break;
            }
        }

        /// <summary>Enables the button.</summary>
        /// <param name="button">The button.</param>
        public override void EnableButton(ButtonEffected button)
        {
            switch (button)
            {
                case ButtonEffected.Cancel:
                    // Mirrors DisableButton: enabling an already enabled button does nothing.
                    if (_buttonCancel.Enabled == false)
                    {
                        _buttonCancel.Enabled = true;
                        _buttonCancel.Controls.Remove(_buttonCancelCoverPanel);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>Hides the button.</summary>
        /// <param name="button">The button.</param>
        public override void HideButton(ButtonEffected button)
        {
            switch (button)
            {
                case ButtonEffected.Cancel:
                    // Hide and Show leave Enabled and the cover untouched, so a button hidden
                    // while disabled comes back disabled.
                    _buttonCancel.Hide();                   
                    break;
                default:
                    break;
            }
        }

        /// <summary>Shows the button.</summary>
        /// <param name="button">The button.</param>
        public override void ShowButton(ButtonEffected button)
        {
            switch (button)
            {
                case ButtonEffected.Cancel:
                    _buttonCancel.Show();
                    break;
                default:
                    break;
            }
        }


        /// <summary>Configures the custom buttons.</summary>
        /// <param name="Buttons">The buttons.</param>
        public override void ConfigureCustomButtons(List<String> Buttons)
        {
            // No Op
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

        #endregion
    }
}
