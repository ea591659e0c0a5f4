using System.Windows.Controls.Primitives;

namespace UpgradeStudio.View
{
    /// <summary>
    /// The sign-in button of the main window, a toggle button that opens the sign-in popup.
    /// </summary>
    public class ImageToggleButton : ToggleButton
    {
    }
}
