using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Provides methods for user interaction for dev-host application.
    /// </summary>
    public class UserInteractionNoShell : IUserInteraction
    {
        /// <summary>
        /// Registers an icon for the runtime notification icon.
        /// </summary>
        /// <param name="image">The image to be associated with an icon.</param>
        /// <returns>The identity of the icon.</returns>
        public int RegisterIcon(Bitmap image)
        {
            // Every icon gets id 0, the same as the runtime-backed version.
            return 0;
        }

        /// <summary>
        /// Registers an icon for the runtime notification icon.
        /// </summary>
        /// <param name="image">The image to be associated with an icon.</param>
        /// <param name="iconId">The identity of the icon.</param>
        public void RegisterIcon(Bitmap image, int iconId)
        {

        }

        /// <summary>
        /// Displays the registered icon in the runtime notification icon.
        /// </summary>
        /// <param name="iconId">The identity of the icon.</param>
        public void ShowIcon(int iconId)
        {

        }

        /// <summary>
        /// Hides the previously shown icon from the runtime notification icon.
        /// </summary>
        /// <param name="iconId">The identity of the icon.</param>
        public void HideIcon(int iconId)
        {

        }

        /// <summary>
        /// Displays a specified message box with the informative icon. 
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
        public void ShowNotification(string text, string caption, MessageBoxIcon icon)
        {
            //display a MessageBox is not supported for No-Shell
        }

        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the System.Windows.Forms.MessageBoxButtons values that specifies which buttons to display in the message box.</param>
        /// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
        /// <returns>One of the System.Windows.Forms.DialogResult values.</returns>
        public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // With no shell to ask, every prompt is treated as confirmed: OK for an OK or
            // OKCancel box, otherwise Yes.
            return buttons == MessageBoxButtons.OK || buttons == MessageBoxButtons.OKCancel ? DialogResult.OK : DialogResult.Yes;
        }
    }
}
