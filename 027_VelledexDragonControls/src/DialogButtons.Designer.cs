using System.ComponentModel;
using EvreRex.TransparentControls;
using System.Windows.Forms;

namespace Velledex.Dragon.Controls
{
    public abstract partial class DialogButtons
    {
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected readonly TPanel _buttonPanel;
        protected readonly TVistaButton _button1;
        protected readonly TVistaButton _button2;
        protected readonly TVistaButton _button3;

        protected readonly TVistaButton _button4;
        protected readonly TVistaButton _button5;
        protected readonly TVistaButton _button6;
        protected readonly TPanel _seperator1;

        #region Component Designer generated code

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }

        #endregion Component Designer generated code
    }
}
