/*
 * Kinds of edit keyboard; IEditKeyboardPageFactory.GetEditKeyboardPage takes one to choose the
 * page.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public enum EditKeyboardTypes
    {
        Integer,
        Unsigned,
        Float,
        PackedAscii,
        String,
        Hex,
        Octal,
        Date,
        TimeScale,
        Time24Hr,
        Time12Hr
    }
}
