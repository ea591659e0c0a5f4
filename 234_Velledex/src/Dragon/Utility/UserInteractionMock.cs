/*
 * Implements IUserInteraction with icon calls that do nothing, while messages are shown through a
 * real Windows Forms MessageBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Utility
{
    public class UserInteractionMock : IUserInteraction
    {
        public int RegisterIcon(Bitmap image)
        {
            // Every icon gets index 0, since no icon is stored.
            return 0;
        }

        public void RegisterIcon(Bitmap image, int iconId)
        {
        }

        public void ShowIcon(int iconId)
        {
        }

        public void HideIcon(int iconId)
        {
        }

        public void ShowNotification(string text, string caption, MessageBoxIcon icon)
        {
            // Notifications appear as a Yes/No message box, and the button clicked is discarded.
            ShowMessage(text, caption, MessageBoxButtons.YesNo, icon);
        }

        public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Only OK, OKCancel, YesNo and YesNoCancel pass; any other set, such as RetryCancel,
            // throws before anything is shown.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                case MessageBoxButtons.OKCancel:
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel:
                    break;
                default:
                    throw new NotSupportedException();
            }

            DialogResult result = MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
            return result;
        }
    }
}
