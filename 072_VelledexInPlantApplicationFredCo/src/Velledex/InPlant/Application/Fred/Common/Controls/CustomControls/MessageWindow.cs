using System.Windows;

namespace Velledex.InPlant.Application.Fred.Common.Controls.CustomControls
{
    /// <summary>
    /// The base of the application's message dialogs: a window without task bar entry, centred on
    /// its owner.
    /// </summary>
    public class MessageWindow : Window
    {
        public MessageWindow()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
        }
    }
}
