/*
 * Delegate that takes any object to check and returns a string.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public delegate string KeyboardValidityCheck(object valueToCheck);
}
