/*
 * Data record read by ApplicationBar.AddButton: Index picks the tool and its image pair, Text must
 * be unique within a bar, and the two resource names are appended to the calling assembly's name.
 * Only Page can change after construction.
 */
using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Controls
{
    public class ApplicationBarButton : IApplicationBarButton
    {
        #region Properties

        public string ImageFromResx { get; private set; }

        public string ImageSelectedFromResx { get; private set; }

        public int Index { get; private set; }

        public IPage Page { get; set; }

        public string Text { get; private set; }

        #endregion Properties

        public ApplicationBarButton(IPage page, string imageFromResx, string imageSelectedFromResx, int index, string text)
        {
            ImageFromResx = imageFromResx;
            ImageSelectedFromResx = imageSelectedFromResx;
            Index = index;
            Page = page;
            Text = text;
        }
    }
}
