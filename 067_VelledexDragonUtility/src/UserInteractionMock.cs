using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Provides methods for user interaction for dev-host application.
    /// </summary>
    public class UserInteractionMock : IUserInteraction
    {
        /// <summary>
        /// Registers an icon for the runtime notification icon.
        /// </summary>
        /// <param name="image">The image to be associated with an icon.</param>
        /// <returns>The identity of the icon.</returns>
        public int RegisterIcon(Bitmap image)
        {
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
            // A notification is shown as a Yes/No box and its answer ignored.
            this.ShowMessage(text, caption, MessageBoxButtons.YesNo, icon);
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
            // AbortRetryIgnore and RetryCancel are rejected, matching the set the real runtime
            // path supports plus YesNoCancel.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                case MessageBoxButtons.OKCancel:
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel:
                    //Allow set any icon. MessageBoxIcon-dependent logic haven't define.
                    break;
                default:
                    throw new System.NotSupportedException();
            }

            // Shows a local box with the first button as default, blocking until the user answers.
            return MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }
    }
}
