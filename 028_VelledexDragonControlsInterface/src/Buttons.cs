/*
 * Button groupings a dialog can show, plus MenuDisplay and a None choice.
 */
namespace Velledex.Dragon.Controls.Interface
{
    public enum Buttons
    {
        Ok,
        OkCancel,
        Cancel,
        SendDiscardCancel,
        MenuDisplay,
        YesNoCancel,
        None,
    }
}
