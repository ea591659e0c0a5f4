/*
 * Builds a dialog button bar with Cancel, No and Yes from left to right, on the strip that the
 * base DialogButtons constructor has already sized and attached to the parent. The constructor
 * splits the width into thirds, places the two one-pixel separators, and routes each button's
 * Click to a base handler that raises the matching public event. Disabling a button lays a dark
 * cover panel over it, and enabling removes it again. Hiding and showing only change visibility
 * and never reflow the layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Velledex.Dragon.Controls.Interface;

using EvreRex.TransparentControls;
using EvreRex.Common.Layout;

namespace Velledex.Dragon.Controls.Dialog_Buttons
{
    /// <summary>
    /// Allows the creation of a set of dialog buttons contain Yes, No, and Cancel
    /// </summary>
    /// <extends>DialogButtons</extends>
    public partial class YesNoCancelDialogButton : DialogButtons
    {

        #region Constructors

        #region Contructors Test

        /// <summary>
        /// The base constructor runs first, so this.Width is already the parent's width and
        /// this.Height is ButtonHeight (76). It also creates _buttonPanel and _seperator1 and reads
        /// parent, so parent must not be null.
        /// </summary>
        public YesNoCancelDialogButton(Control parent) : base(parent)
        {

            // This is the second black one-pixel divider, as tall as the bar. The first divider,
            // _seperator1, comes from the base class.
            _seperator2 = new TPanel() { BackColor = System.Drawing.Color.Black, Name = "_seperator2", Size = new System.Drawing.Size(1, this.Height) };

            _buttonCancel = new TVistaButton();
            // Cancel takes the left third by integer division, so a width of 300 gives a button
            // 100 wide at x=0. Its text sits 40 px from the left, because CreateButton aligns text
            // Near.
            _buttonCancel = CreateButton(Color.Transparent, "_buttonCancel", localresources.CancelButtonText, 40, new System.Drawing.Size(this.Width / 3, this.Height), new System.Drawing.Point(0, 0));

            _buttonNo = new TVistaButton();
            // No gets whatever is left after two thirds, so odd widths end up here: 301 gives
            // Cancel 100 and No 101. It starts one pixel after Cancel, leaving room for a
            // separator, and its text is centred instead of Near.
            _buttonNo = CreateButton(Color.Transparent, "_buttonNo", localresources.NoButtonText, 0, new System.Drawing.Size(this.Width - _buttonCancel.Size.Width * 2, this.Height), new System.Drawing.Point(_buttonCancel.Size.Width + _seperator1.Size.Width, 0));
            _buttonNo.TextAlignment = Alignment.MiddleCenter;

            _buttonYes = new TVistaButton();
            // Yes is as wide as Cancel and starts after No and both separators. For a width of 300
            // that is x=202.
            _buttonYes = CreateButton(Color.Transparent, "_buttonYes", localresources.YesButtonText, 40, new System.Drawing.Size(_buttonCancel.Size.Width, this.Height), new System.Drawing.Point(_buttonCancel.Size.Width + _seperator1.Size.Width + _buttonNo.Size.Width + _seperator2.Size.Width, 0));

            // For a width of 300, _seperator1 lands on Cancel's last column at x=99 and
            // _seperator2 fills the one-pixel gap after No at x=201.
            _seperator1.Location = new System.Drawing.Point(_buttonCancel.Size.Width - _seperator1.Size.Width, 0);
            _seperator2.Location = new System.Drawing.Point(_buttonNo.Size.Width + _buttonCancel.Size.Width + _seperator1.Size.Width, 0);

            // The separators are added before the buttons, so they get lower indexes in Controls,
            // which WinForms draws in front. That keeps _seperator1 visible over Cancel's last
            // pixel.
            _buttonPanel.Controls.Add(_seperator1);
            _buttonPanel.Controls.Add(_seperator2);
            _buttonPanel.Controls.Add(_buttonCancel);
            _buttonPanel.Controls.Add(_buttonNo);
            _buttonPanel.Controls.Add(_buttonYes);

            // Each base handler raises its public event with this control as sender and null event
            // args.
            _buttonCancel.Click += new EventHandler(CancelClick);
            _buttonNo.Click += new EventHandler(NoClick);
            _buttonYes.Click += new EventHandler(YesClick);

            // The three cover panels are built here but not attached. DisableButton places one at
            // (0,0) with its button's size, covering the whole button.
            _buttonYesCoverPanel = new TPanelVista()
            {
                Opacity = 200,
                Location = new System.Drawing.Point(0, 0),
                Size = _buttonYes.Size,
                BackColor = Color.Black
            };

            _buttonNoCoverPanel = new TPanelVista()
            {
                Opacity = 200,
                Location = new System.Drawing.Point(0, 0),
                Size = _buttonNo.Size,
                BackColor = Color.Black
            };

            _buttonCancelCoverPanel = new TPanelVista()
            {
                Opacity = 200,
                Location = new System.Drawing.Point(0, 0),
                Size = _buttonCancel.Size,
                BackColor = Color.Black
            };
        }

        #endregion Contructors Test

        #endregion Constructors

        #region Methods

        //! A method that allows the control to disabled one or all buttons
        public override void DisableButton(ButtonEffected button)
        {
            // The Enabled check stops repeated calls from adding the cover twice. Any
            // ButtonEffected value other than Yes, No or Cancel does nothing.
            switch (button)
            {
                case ButtonEffected.Yes:
                    if (_buttonYes.Enabled)
                    {
                        _buttonYes.Enabled = false;
                        _buttonYes.Controls.Add(_buttonYesCoverPanel);
                    }
                    break;

                case ButtonEffected.No:
                    if (_buttonNo.Enabled)
                    {
                        _buttonNo.Enabled = false;
                        _buttonNo.Controls.Add(_buttonNoCoverPanel);
                    }
                    break;

                case ButtonEffected.Cancel:
                    if (_buttonCancel.Enabled)
                    {
                        _buttonCancel.Enabled = false;
                        _buttonCancel.Controls.Add(_buttonCancelCoverPanel);
                    }
                    break;
            }
        }

        //! A method that allows the control to enable one or all buttons
        public override void EnableButton(ButtonEffected button)
        {
            // This mirrors DisableButton: it re-enables the button and detaches its cover, and
            // leaves an already enabled button untouched.
            switch (button)
            {
                case ButtonEffected.Yes:
                    if (!_buttonYes.Enabled)
                    {
                        _buttonYes.Enabled = true;
                        _buttonYes.Controls.Remove(_buttonYesCoverPanel);
                    }
                    break;

                case ButtonEffected.No:
                    if (!_buttonNo.Enabled)
                    {
                        _buttonNo.Enabled = true;
                        _buttonNo.Controls.Remove(_buttonNoCoverPanel);
                    }
                    break;

                case ButtonEffected.Cancel:
                    if (!_buttonCancel.Enabled)
                    {
                        _buttonCancel.Enabled = true;
                        _buttonCancel.Controls.Remove(_buttonCancelCoverPanel);
                    }
                    break;
            }
        }

        //! A method that allows the control to hide one or all buttons
        public override void HideButton(ButtonEffected button)
        {
            // Hiding a button does not move the others or the separators, so a gap stays where it
            // was.
            switch (button)
            {
                case ButtonEffected.Yes:
                    _buttonYes.Hide();
                    break;

                case ButtonEffected.No:
                    _buttonNo.Hide();
                    break;

                case ButtonEffected.Cancel:
                    _buttonCancel.Hide();
                    break;
            }
        }

        //! A method that allows the control to show one or all buttons
        public override  void ShowButton(ButtonEffected button)
        {
            switch (button)
            {
                case ButtonEffected.Yes:
                    _buttonYes.Show();
                     break;

                case ButtonEffected.No:
                    _buttonNo.Show();
                    break;

                case ButtonEffected.Cancel:
                    _buttonCancel.Show();
                    break;
            }
        }
        public override void ConfigureCustomButtons(List<string> Buttons)
        {
           
        }
        #endregion Methods

    }
}
