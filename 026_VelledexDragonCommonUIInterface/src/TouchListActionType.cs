/*
 * Kinds of action a touch-list item can carry, read through ITouchListItem.Action.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public enum TouchListActionType
    {
        None,
        Image,
        ImageButton,
        CheckBox
    }
}
