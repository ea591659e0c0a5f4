/*
 * Lays out three buttons in a row in the inherited button panel: Cancel on the left, Discard in
 * the middle and Send on the right, with a divider between each pair. Cancel and Send each take a
 * third of the width, and Discard takes what remains. Each button has its own click handler and
 * its own semi-opaque black cover panel. DisableButton attaches the cover and EnableButton removes
 * it, so the button's Enabled flag records whether the cover is on. Hide and Show change only
 * visibility, and any ButtonEffected value other than Send, Discard or Cancel is ignored.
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
    /// <summary>Send discard cancel dialog button.</summary>
    public class SendDiscardCancelDialogButton : DialogButtons
    {
        #region Component Designer generated code
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        
        #endregion


        /// <summary>
        /// This is the second black divider, 1 pixel wide, placed between Discard and Send, while
        /// the first divider, _seperator1, is inherited. Because it is sized from base.Height, it
        /// runs the full height of the control.
        /// </summary>
        private TPanel _seperator2;


        /// <summary>The cancel button.</summary>
        protected readonly TVistaButton _buttonCancel;
        /// <summary>Discard button.</summary>
        protected readonly TVistaButton _buttonDiscard;
        /// <summary>The send button.</summary>
        protected readonly TVistaButton _buttonSend;
        /// <summary>The button cancel cover panel.</summary>
        protected readonly TPanelVista _buttonCancelCoverPanel;
        /// <summary>The button send cover panel.</summary>
        protected readonly TPanelVista _buttonSendCoverPanel;
        /// <summary>The button discard cover panel.</summary>
        protected readonly TPanelVista _buttonDiscardCoverPanel;
        

        /// <summary>Initializes a new instance of the <see cref="SendDiscardCancelDialogButton"/> class.</summary>
        /// <param name="parent">The parent.</param>
        public SendDiscardCancelDialogButton(Control parent) : base(parent)
        {

            // Seperator for buttons
            _seperator2 = new TPanel() { BackColor = Color.Black, Name = "_seperator2", Size = new Size(1, base.Height) };
            _buttonCancel = new TVistaButton();

            // Cancel gets Width / 3 by integer division: with a width of 301 that is 100 pixels,
            // starting at x 0.
            _buttonCancel =
                CreateButton(Color.Transparent, "_buttonCancel", localresources.CancelButtonText, 40, new Size(Width / 3, Height),
                             new Point(0, 0));
            _buttonDiscard = new TVistaButton();

            // Discard takes the width left after two third-widths, so the remainder of the
            // division lands here: a width of 301 gives 301 - 200 = 101. It starts just past
            // Cancel and the first divider, at x 101 if that divider is 1 pixel wide.
            _buttonDiscard =
                 CreateButton(Color.Transparent, "_buttonDiscard", localresources.DiscardButtonText, 0, new Size(this.Width - _buttonCancel.Size.Width*2, Height),
                              new Point(_buttonCancel.Size.Width + _seperator1.Size.Width, 0));
            // Only Discard has its text alignment changed after it is created, and it is set to
            // centred.
            _buttonDiscard.TextAlignment = Alignment.MiddleCenter;

            _buttonSend = new TVistaButton();

            // Send reuses Cancel's width and starts after Cancel, the first divider, Discard and
            // the second divider. With a width of 301 and 1-pixel dividers, that is 100 + 1 + 101
            // + 1 = x 203.
            _buttonSend =
                CreateButton(Color.Transparent, "_buttonSend", localresources.SendButtonText, 40, new Size(_buttonCancel.Size.Width, Height),
                             new Point(_buttonCancel.Size.Width + this._seperator1.Size.Width + this._buttonDiscard.Size.Width + _seperator2.Size.Width, 0));

            // seperator
            this._seperator1.Location = new Point(_buttonCancel.Size.Width - _seperator1.Size.Width, 0);
            // The second divider goes straight after Discard, at 101 + 100 + 1 = x 202 in the
            // example, just before Send. The first divider, set just above, sits at 100 - 1 = x
            // 99, over Cancel's last column.
            this._seperator2.Location = new Point(_buttonDiscard.Size.Width + _buttonCancel.Size.Width + _seperator1.Size.Width, 0);

            // add to panel
            this._buttonPanel.Controls.Add(this._seperator1);
            // The dividers are added before the buttons. In Windows Forms, earlier-added controls
            // are drawn in front, so the first divider stays visible over the Cancel column it
            // overlaps.
            this._buttonPanel.Controls.Add(this._seperator2);
            this._buttonPanel.Controls.Add(this._buttonCancel);
            this._buttonPanel.Controls.Add(this._buttonDiscard);
            this._buttonPanel.Controls.Add(this._buttonSend);

            // Event handlers
            _buttonCancel.Click += CancelClick;
            // Discard and Send each get their own handler alongside Cancel's, so the three presses
            // can be told apart.
            _buttonDiscard.Click += DiscardClick;
            _buttonSend.Click += SendClick;
   

            // Cover panels
            _buttonSendCoverPanel = new TPanelVista();
            // The covers are built after the buttons because each copies its button's current
            // Size. A button resized later keeps a cover of the old size.
            _buttonSendCoverPanel.Opacity = 200;
            _buttonSendCoverPanel.Location = new Point(0, 0);
            _buttonSendCoverPanel.Size = _buttonSend.Size;
            _buttonSendCoverPanel.BackColor = Color.Black;
         
            _buttonDiscardCoverPanel = new TPanelVista();
            _buttonDiscardCoverPanel.Opacity = 200;
            _buttonDiscardCoverPanel.Location = new Point(0, 0);
            _buttonDiscardCoverPanel.Size = _buttonDiscard.Size;
            _buttonDiscardCoverPanel.BackColor = Color.Black;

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
            // Each case checks Enabled first, so a cover is added only when its button goes from
            // enabled to disabled. A repeated Disable call does nothing.
            switch (button)
            {
                case ButtonEffected.Send:
                    if (_buttonSend.Enabled == true)
                    {
                        _buttonSend.Enabled = false;
                        _buttonSend.Controls.Add(_buttonSendCoverPanel);
                    }
                    break;
                case ButtonEffected.Discard:
                    if (_buttonDiscard.Enabled == true)
                    {
                        _buttonDiscard.Enabled = false;
                        _buttonDiscard.Controls.Add(_buttonDiscardCoverPanel);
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
            // A cover is removed only when its button was disabled. Setting Enabled on these
            // buttons directly, outside DisableButton and EnableButton, would put the flag and the
            // cover out of step.
            switch (button)
            {
                case ButtonEffected.Send:
                    if (_buttonSend.Enabled == false)
                    {
                        _buttonSend.Enabled = true;
                        _buttonSend.Controls.Remove(_buttonSendCoverPanel);
                    }
                    break;
                case ButtonEffected.Discard:
                    if (_buttonDiscard.Enabled == false)
                    {
                        _buttonDiscard.Enabled = true;
                        _buttonDiscard.Controls.Remove(_buttonDiscardCoverPanel);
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
            // Hiding leaves the enabled state alone, so a button that was disabled before Hide is
            // still disabled and covered after ShowButton.
            switch (button)
            {
                case ButtonEffected.Send:
                    _buttonSend.Hide();
                    break;
                case ButtonEffected.Discard:
                    _buttonDiscard.Hide();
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
                case ButtonEffected.Send:
                    _buttonSend.Show();
                    break;
                case ButtonEffected.Discard:
                    _buttonDiscard.Show();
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
