/*
 * Enum of item styles, distinct from the ITouchListItemStyle interface, which uses
 * TouchListRowStyle.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public enum TouchListItemStyle
    {
        Button,
        Checkbox,
        Image,
        Name,
        Space
    }
}
