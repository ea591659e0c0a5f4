/*
 * Builds a strip of up to four custom buttons, separated by one-pixel black panels, inside the
 * base class's button panel, and lets callers relabel and lay them out. The constructor creates
 * every button and separator once and wires each button to its own click handler.
 * ConfigureCustomButtons later reuses those same fixed arrays to resize, place, label, show or
 * hide each slot from a list of labels. The per-button enable, disable, show and hide overrides do
 * nothing here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EvreRex.TransparentControls;
using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Controls.Dialog_Buttons
{
    /// <summary>
    /// User control of CustomDialogButton
    /// </summary>
    public class CustomDialogButton : DialogButtons, IDialogButtons
    {
        /// <summary>
        /// Upper bound on visible buttons: both arrays are sized from it, and any labels beyond it
        /// are dropped.
        /// </summary>
        private const int MAX_BUTTONS = 4;

        protected readonly TVistaButton[] _buttonCustom;
        /// <summary>
        /// Holds one separator fewer than there are buttons, since separators only sit between
        /// neighbouring buttons.
        /// </summary>
        private TPanel[] _separator;

        private IContainer components = null;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="parent">Parent</param>
        public CustomDialogButton(Control parent) : base(parent) 
        {
            //
            // _buttonCustom
            //
            _buttonCustom = new TVistaButton[MAX_BUTTONS];

            _separator = new TPanel[MAX_BUTTONS - 1];
            // The starting width splits the control evenly across all slots, e.g. 400 px gives 100
            // px each; integer division drops any remainder.
            int vWidth = base.Width / MAX_BUTTONS;

            for (int i = 0; i < MAX_BUTTONS; i++)
            {
                _buttonCustom[i] = new TVistaButton();

                _buttonCustom[i] = CreateButton(
                    Color.Transparent,
                    "_buttonOptional",
                    localresources.OptionalButtonText, 0,
                    new Size(vWidth, base.Height),
                    new Point(vWidth * (i + 1), 0));

                _buttonCustom[i].BorderWidth = 0;
                _buttonCustom[i].BorderStyle = BorderStyle.None;
                // Buttons start blank until ConfigureCustomButtons assigns their labels.
                _buttonCustom[i].Text = "";
                _buttonCustom[i].TextAlignment = EvreRex.Common.Layout.Alignment.MiddleCenter;
                _buttonPanel.Controls.Add(_buttonCustom[i]);

                // Only the first three passes create a separator, which matches the separator
                // array's length.
                if (i < (MAX_BUTTONS - 1))
                {
                    _separator[i] = new TPanel
                    {
                        BackColor = Color.Black,
                        Name = "_separator" + i,
                        Size = new Size(1, base.Height),
                        Location = new Point(vWidth * i, 0)
                    };
                    _buttonPanel.Controls.Add(_separator[i]);
                }
            }

            // Each slot gets a distinct handler, so which handler runs tells which position was
            // clicked.
            this._buttonCustom[0].Click += new System.EventHandler(this.Custom0Click);
            this._buttonCustom[1].Click += new System.EventHandler(this.Custom1Click);
            this._buttonCustom[2].Click += new System.EventHandler(this.Custom2Click);
            this._buttonCustom[3].Click += new System.EventHandler(this.Custom3Click);
        }

        /// <summary>
        /// Disables a button
        /// </summary>
        /// <param name="button">Button</param>
        public override void DisableButton(ButtonEffected button) { }

        /// <summary>
        /// Enables a button
        /// </summary>
        /// <param name="button">Button</param>
        public override void EnableButton(ButtonEffected button) { }

        /// <summary>
        /// Hides a button
        /// </summary>
        /// <param name="button">Button</param>
        public override void HideButton(ButtonEffected button) { }

        /// <summary>
        /// Shows a button
        /// </summary>
        /// <param name="button">Button</param>
        public override void ShowButton(ButtonEffected button) { }

        /// <summary>
        /// Configures custom buttons
        /// </summary>
        /// <param name="Buttons">Buttons</param>
        public override void ConfigureCustomButtons(List<string> Buttons)
        {
            // Buttons must not be null, since Count is read directly; extra labels past
            // MAX_BUTTONS are ignored.
            int vButtons = Buttons.Count;
            if (vButtons > MAX_BUTTONS)
            {
                vButtons = MAX_BUTTONS;
            }

            //0 is the first
            int vWidth = vButtons > 0 ? base.Width / vButtons : base.Width;

            // Every slot is visited so that unused ones get hidden. With width 300 and three
            // labels, each button is 100 px wide. With no labels the width stays whole, but every
            // button is hidden.
            for (int i = 0; i < MAX_BUTTONS; i++)
            {
                if (i < vButtons)
                {
                    _buttonCustom[i].Size = new Size(vWidth, _buttonCustom[i].Size.Height);
                    _buttonCustom[i].Location = new Point(vWidth * i, 0);
                    _buttonCustom[i].Text = Buttons[i];
                    _buttonCustom[i].Show();

                    // A separator goes at the right edge of button i only when another visible
                    // button follows. With three labels and width 300, separators sit at x=100 and
                    // x=200.
                    if (i < (vButtons - 1))
                    {
                        _separator[i].Location = new Point(vWidth * (i + 1), 0);
                        _separator[i].Show();
                    }
                    else if (i < (MAX_BUTTONS - 1))
                    {
                        // The last visible button hides its trailing separator; the guard skips
                        // index 3, which has no separator.
                        _separator[i].Hide();
                    }
                }
                else
                {
                    _buttonCustom[i].Hide();

                    // Same bounds guard, because the final slot has no separator to hide.
                    if (i < (MAX_BUTTONS - 1))
                    {
                        _separator[i].Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit Dispose, not during finalization;
            // the base cleanup runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the component container that Dispose releases and sets DPI-based scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
    }
}
