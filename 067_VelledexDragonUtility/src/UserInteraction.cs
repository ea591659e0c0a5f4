using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Provides methods for user interaction for dev-host application.
    /// </summary>
    public class UserInteraction : IUserInteraction
    {
        private readonly IRuntimeMessageWindow _messageWindow;

        /// <summary>
        /// Creates a new instance of the Velledex.Dragon.Utility.UserInteraction
        /// </summary>
        /// <param name="messageWindow">The Velledex.Dragon.Utility.RuntimeMessageWindow object.</param>
        /// <exception cref="System.ArgumentNullException">messageWindow is null.</exception>
        public UserInteraction(IRuntimeMessageWindow messageWindow)
        {
            if (messageWindow == null)
            {
                throw new ArgumentNullException("messageWindow");
            }

            this._messageWindow = messageWindow;
        }

        /// <summary>
        /// Registers an icon for the runtime notification icon.
        /// </summary>
        /// <param name="image">The image to be associated with an icon.</param>
        /// <returns>The identity of the icon.</returns>
        public int RegisterIcon(Bitmap image)
        {
            // One id covers all icons; the id used with ShowIcon and HideIcon is not checked
            // against registration.
            return 0; //return 0 for all icons
        }

        /// <summary>
        /// Registers an icon for the runtime notification icon.
        /// </summary>
        /// <param name="image">The image to be associated with an icon.</param>
        /// <param name="iconId">The identity of the icon.</param>
        public void RegisterIcon(Bitmap image, int iconId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Displays the registered icon in the runtime notification icon.
        /// </summary>
        /// <param name="iconId">The identity of the icon.</param>
        public void ShowIcon(int iconId)
        {
            // Sends the icon id as lParam of the file-transfer-start message, which the runtime
            // uses to show the icon.
            this._messageWindow.PostMessage(RuntimeMessage.UmHostFileTransferStart, iconId);
        }

        /// <summary>
        /// Hides the previously shown icon from the runtime notification icon.
        /// </summary>
        /// <param name="iconId">The identity of the icon.</param>
        public void HideIcon(int iconId)
        {
            this._messageWindow.PostMessage(RuntimeMessage.UmHostFileTransferStop, iconId);
        }

        /// <summary>
        /// Displays a specified message box with the informative icon. 
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="icon">One of the System.Windows.Forms.MessageBoxIcon values that specifies which icon to display in the message box.</param>
        public void ShowNotification(string text, string caption, MessageBoxIcon icon)
        {
            // The Yes/No answer is discarded; the call still blocks until the runtime answers or
            // the wait times out.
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
            // YesNoCancel is rejected here because the runtime answers only accept or decline,
            // which cannot express a third choice.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                case MessageBoxButtons.OKCancel:
                case MessageBoxButtons.YesNo:
                    break;
                default:
                    throw new NotSupportedException();
            }

            DialogResult result;
            // Locking on the window keeps two prompts from overlapping, so one reply cannot be
            // taken for another prompt.
            lock (this._messageWindow)
            {
                // Buttons and icon are OR-ed into one value; both are MessageBox flag values, e.g.
                // YesNo (4) with Question (0x20) gives 0x24.
                this._messageWindow.PostMessage(RuntimeMessage.UmRuntimeFileUpdateAvailable, (int)buttons | (int)icon, text);

                try
                {
                    var response = this._messageWindow.ReceiveMessage();
                    if (response == RuntimeMessage.UmRuntimeFileUpdateAccepted)
                    {
                        // Accept maps to Yes for a YesNo box, otherwise to OK, including for
                        // OKCancel.
                        result = buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                    }
                    else if (response == RuntimeMessage.UmRuntimeFileUpdateDeclined)
                    {
                        result = buttons == MessageBoxButtons.YesNo ? DialogResult.No : DialogResult.Cancel;
                    }
                    else //Invalid response value
                    {
                        throw new IOException(string.Format("Illegal parameter: {0}", response));
                    }
                }
                catch (TimeoutException)
                {
                    // No answer in time counts as a decline, so a silent runtime never looks like
                    // consent.
                    result = buttons == MessageBoxButtons.YesNo ? DialogResult.No : DialogResult.Cancel;
                }
            }

            return result;
        }
    }
}
