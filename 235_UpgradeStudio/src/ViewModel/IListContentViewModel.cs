using System.Collections;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// A page that works on the units selected in the unit list.
    /// </summary>
    public interface IListContentViewModel
    {
        void HandleTrexSelection(IList trexViewModels);
    }
}
