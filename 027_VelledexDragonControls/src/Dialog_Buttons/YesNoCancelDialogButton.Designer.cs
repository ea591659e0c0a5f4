using System.ComponentModel;
using EvreRex.TransparentControls;
using System.Windows.Forms;


namespace Velledex.Dragon.Controls.Dialog_Buttons
{
    public partial class YesNoCancelDialogButton
    {
        #region Private data

        private TPanel _seperator2;
        protected readonly TVistaButton _buttonCancel;
        protected readonly TVistaButton _buttonYes;
        protected readonly TVistaButton _buttonNo;

        protected readonly TPanelVista _buttonCancelCoverPanel;
        protected readonly TPanelVista _buttonYesCoverPanel;
        protected readonly TPanelVista _buttonNoCoverPanel;    

        private System.ComponentModel.IContainer components = null;

        #endregion Private data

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
