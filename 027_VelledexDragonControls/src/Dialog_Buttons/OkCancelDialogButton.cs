/*
 * Lays out an Ok and a Cancel button side by side in the inherited button panel, each taking half
 * of the control's width, with the inherited separator between them. Each button forwards its
 * clicks to its own handler. Disabling or enabling a button flips its Enabled flag and attaches or
 * detaches a semi-opaque black cover panel as a child of that button, so Enabled also records
 * whether the cover is attached. Hiding and showing change only visibility. ButtonEffected values
 * other than Ok and Cancel are ignored by every switch.
 */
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
    /// <summary>Ok - Cancel dialog buttons.</summary>
    public class OkCancelDialogButton : DialogButtons,IDialogButtons
    {
        /// <summary>The ok button.</summary>
        protected readonly TVistaButton _buttonOk;
        /// <summary>The cancel button.</summary>
        protected readonly TVistaButton _buttonCancel;
        /// <summary>The button cancel cover panel.</summary>
        protected readonly TPanelVista _buttonCancelCoverPanel;
        /// <summary>The button ok cover panel.</summary>
        protected readonly TPanelVista _buttonOkCoverPanel;

        #region Component Designer generated code
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        
        #endregion

        /// <summary>Initializes a new instance of the <see cref="OkCancelDialogButton"/> class.</summary>
        /// <param name="parent">The parent.</param>
        public OkCancelDialogButton(Control parent) : base(parent)
        {
            _buttonCancel = new TVistaButton();
            // Cancel takes the left half. Width/2 uses integer division, so a width of 481 gives
            // each button 240 pixels and leaves the rightmost pixel uncovered.
            _buttonCancel =
                CreateButton(Color.Transparent, "_buttonCancel", localresources.CancelButtonText, 90, new Size(Width/2, Height),
                             new Point(0,0), "Cancel_X_32x32.png", new Point(35,20));
            // Borders are removed so the two halves meet without an edge of their own, leaving the
            // separator to mark the split.
            _buttonCancel.BorderWidth = 0;
            _buttonCancel.BorderStyle = BorderStyle.None;

            // The separator sits at Cancel's right edge, which is the same x where Ok starts (240
            // in the example above).
            this._seperator1.Location = new Point(_buttonCancel.Size.Width, 0);

            _buttonOk = new TVistaButton();
            // Ok starts where Cancel ends, so with a width of 480 it covers x 240 to 479.
            _buttonOk =
                 CreateButton(Color.Transparent, "_buttonOk", localresources.OkButtonText, 40, new Size(Width/2, Height),
                              new Point(_buttonCancel.Size.Width, 0), "Check_OK_32x32.png", new Point(130, 20));
            _buttonOk.BorderWidth = 0;
            _buttonOk.BorderStyle = BorderStyle.None;

            // In Windows Forms, controls added earlier to a Controls collection are drawn in front
            // of later ones. Adding the separator first keeps it visible over the Ok button it
            // shares x 240 with.
            this._buttonPanel.Controls.Add(this._seperator1);
            this._buttonPanel.Controls.Add(this._buttonCancel);
            this._buttonPanel.Controls.Add(this._buttonOk);

            _buttonCancel.Click += CancelClick;
            _buttonOk.Click += OkClick;

            // Each cover is a black panel at Opacity 200, placed at its button's own origin. It is
            // sized to the button as it is now, so resizing the button later does not resize its
            // cover.
            _buttonCancelCoverPanel = new TPanelVista();
            _buttonCancelCoverPanel.Opacity = 200;
            _buttonCancelCoverPanel.Location = new Point(0, 0);
            _buttonCancelCoverPanel.Size = _buttonCancel.Size;
            _buttonCancelCoverPanel.BackColor = Color.Black;

            _buttonOkCoverPanel = new TPanelVista();
            _buttonOkCoverPanel.Opacity = 200;
            _buttonOkCoverPanel.Location = new Point(0, 0);
            _buttonOkCoverPanel.Size = _buttonOk.Size;
            _buttonOkCoverPanel.BackColor = Color.Black;
        }


    
        /// <summary>Disables the button.</summary>
        /// <param name="button">The button.</param>
        public override void DisableButton(ButtonEffected button)
        {
            // The Enabled check means the cover is added only when the button goes from enabled to
            // disabled. A second Disable call on the same button does nothing.
            switch (button)
            {
                case ButtonEffected.Ok:
                    if (_buttonOk.Enabled == true)
                    {
                        _buttonOk.Enabled = false;
                        _buttonOk.Controls.Add(_buttonOkCoverPanel);
                    }
                    break;
                case ButtonEffected.Cancel:
                    if (_buttonCancel.Enabled == true)
                    {
                        _buttonCancel.Enabled = false;
                        _buttonCancel.Controls.Add(_buttonCancelCoverPanel);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>Enables the button.</summary>
        /// <param name="button">The button.</param>
        public override void EnableButton(ButtonEffected button)
        {
            // This mirrors DisableButton: the cover is removed only when the button was disabled.
            // Setting Enabled directly, outside these two methods, would put the flag and the
            // cover out of step.
            switch (button)
            {
                case ButtonEffected.Ok:
                    if (_buttonOk.Enabled == false)
                    {
                        _buttonOk.Enabled = true;
                        _buttonOk.Controls.Remove(_buttonOkCoverPanel);
                    }
                    break;
                case ButtonEffected.Cancel:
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
            // Visibility is kept apart from the enabled state. A disabled button that is hidden
            // and then shown again is still disabled and still has its cover.
            switch (button)
            {
                case ButtonEffected.Ok:
                    _buttonOk.Hide();
                    break;
                case ButtonEffected.Cancel:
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
                case ButtonEffected.Ok:
                    _buttonOk.Show();
                    break;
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
            // components is created only by InitializeComponent, so this null check lets Dispose
            // run whether or not that method was called.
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
