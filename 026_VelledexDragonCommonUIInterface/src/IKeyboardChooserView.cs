/*
 * Like IEditKeyboardDitheredView, but it names the keyboard by type and path strings and has no
 * parameter type.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IKeyboardChooserView : IModalDitheredPageView
    {
        string EditedValue { get; set; }

        string DisplayFormat { get; set; }

        string EditFormat { get; set; }

        string KeyboardType { get; set; }

        string KeyboardPath { get; set; }

        string ParameterSize { get; set; }
    }
}
