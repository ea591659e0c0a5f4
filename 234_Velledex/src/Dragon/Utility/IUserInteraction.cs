using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Interface providing an access to user interactions and UI interface in general.
    /// </summary>
    public interface IUserInteraction
    {
        /// <summary>
        /// Registers the icon that represents a program.
        /// </summary>
        /// <param name="image">The icon image that represents a program.</param>
        /// <returns>The assigned control icon image index.</returns>
        int RegisterIcon(Bitmap image);


        /// <summary>
        /// Registers the icon that represents a program.
        /// </summary>
        /// <param name="image">The icon image that represents a program.</param>
        /// <param name="iconId">The identifier the icon image should be assigned to.</param>
        void RegisterIcon(Bitmap image, int iconId);

        /// <summary>
        /// Shows the icon.
        /// </summary>
        /// <param name="iconId">The icon identifier.</param>
        void ShowIcon(int iconId);

        /// <summary>
        /// Hides the icon.
        /// </summary>
        /// <param name="iconId">The icon identifier.</param>
        void HideIcon(int iconId);

        /// <summary>
        /// Shows the notification.
        /// </summary>
        /// <param name="text">The text to show.</param>
        /// <param name="caption">The notification caption.</param>
        /// <param name="icon">The icon to show.</param>
        void ShowNotification(string text, string caption, MessageBoxIcon icon);

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="text">The text to show.</param>
        /// <param name="caption">The notification caption.</param>
        /// <param name="buttons">The buttons to show.</param>
        /// <param name="icon">The icon to show.</param>
        DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
