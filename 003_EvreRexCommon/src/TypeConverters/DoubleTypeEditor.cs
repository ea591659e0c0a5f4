using System.ComponentModel;
using System.Drawing.Design;

namespace EvreRex.Common.TypeConverters
{
    /// <summary>
    /// Designer editor for number properties typed as object: the value is typed in the property
    /// grid as text, which the property parses.
    /// </summary>
    public class DoubleTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }
}
