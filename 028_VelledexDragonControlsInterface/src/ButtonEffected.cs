/*
 * Identifies one dialog button for the IDialogButtons enable, disable, show and hide calls.
 */
namespace Velledex.Dragon.Controls.Interface
{
    public enum ButtonEffected
    {
        Ok,
        Cancel,
        Send,
        Discard,
        Yes,
        No,
    }
}
