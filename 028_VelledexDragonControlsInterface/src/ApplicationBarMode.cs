/*
 * Display modes read and set through IApplicationBar.Mode, including a None option.
 */
namespace Velledex.Dragon.Controls.Interface
{
    public enum ApplicationBarMode
    {
        Default,
        Minimized,
        None,
    }
}
