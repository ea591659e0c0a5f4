/*
 * Choices passed to IApplicationBar.SetButtonSize for how bar buttons are sized.
 */
namespace Velledex.Dragon.Controls.Interface
{
    public enum ApplicationBarButtonSize
    {
        Static,
        Dynamic,
    }
}
