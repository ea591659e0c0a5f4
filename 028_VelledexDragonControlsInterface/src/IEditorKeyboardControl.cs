using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Controls.Interface
{
    public interface IEditorKeyboardControl
    {
        void DisplayKeyboard(string keyboardName);

        /// <summary>
        /// Write-only: callers can place the keyboard but cannot read its position back.
        /// </summary>
        Point ControlLocation { set; }

        /// <summary>
        /// Gets or sets the text control.
        /// </summary>
        /// <value>
        /// The text control.
        /// </value>
        Control TextControl { get; set; }
    }
}
