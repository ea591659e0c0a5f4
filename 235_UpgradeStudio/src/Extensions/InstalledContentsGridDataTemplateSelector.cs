/*
 * Picks the WPF data template for installed content category items, mirroring the contents grid
 * selector but with one more mapped category. Device description, PDF and application names each
 * select their own template, any other category gets OtherTemplate, and non-category items get
 * null.
 */
namespace UpgradeStudio.Extensions {
    #region using

    using System.Windows;
    using System.Windows.Controls;

    using Velledex.InPlant.Application.Fred.LanguageResources;

    #endregion

    public class InstalledContentsGridDataTemplateSelector : DataTemplateSelector {
        #region Properties

        public DataTemplate DdTemplate { get; set; }

        public DataTemplate PdfTemplate { get; set; }

        public DataTemplate ApplicationTemplate { get; set; }

        public DataTemplate OtherTemplate { get; set; }

        #endregion

        /// <summary>
        /// The checks run in order and the first exact match against a localized resource string
        /// wins. For example, a category named with the Application resource text returns
        /// ApplicationTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is ViewModel.ContentCategoryViewModel) {
                var contentCategory = item as ViewModel.ContentCategoryViewModel;
                if (contentCategory.Name == MainResources.DeviceDescription)
                    return this.DdTemplate;
                else if (contentCategory.Name == MainResources.Pdf)
                    return this.PdfTemplate;
                else if (contentCategory.Name == MainResources.Application)
                    return this.ApplicationTemplate;
                else
                    return this.OtherTemplate;
            } else
                return null;
        }
    }
}
