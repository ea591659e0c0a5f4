/*
 * Modal page view carrying a Text string besides the inherited HelpText.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IHelpLauncherView : IModalDitheredPageView
    {
        string Text { get; set; }
    }
}
