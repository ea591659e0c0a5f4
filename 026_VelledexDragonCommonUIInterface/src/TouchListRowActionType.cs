/*
 * Marks whether a touch-list row can be acted on or not.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public enum TouchListRowActionType
    {
        NonActionable,
        Actionable
    }
}
