/*
 * Picks the WPF data template for a content category item by matching the category's Name against
 * localized resource strings. The device description and PDF categories get their own templates,
 * any other category gets OtherTemplate, and non-category items get null.
 */
namespace UpgradeStudio.Extensions {
    #region using

    using System.Windows;
    using System.Windows.Controls;

    using Velledex.InPlant.Application.Fred.LanguageResources;

    #endregion

    public class ContentsGridDataTemplateSelector : DataTemplateSelector {
        #region Properties

        public DataTemplate DdTemplate { get; set; }

        public DataTemplate OtherTemplate { get; set; }

        public DataTemplate PdfTemplate { get; set; }

        #endregion

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is ViewModel.ContentCategoryViewModel) {
                var contentCategory = item as ViewModel.ContentCategoryViewModel;
                // The comparison is an exact, case-sensitive match against the localized resource
                // text. A Name in another language or with different casing, or a null Name, falls
                // through to OtherTemplate.
                if (contentCategory.Name == MainResources.DeviceDescription)
                    return this.DdTemplate;
                else if (contentCategory.Name == MainResources.Pdf)
                    return this.PdfTemplate;
                else
                    return this.OtherTemplate;
            } else
                return null;
        }
    }
}
