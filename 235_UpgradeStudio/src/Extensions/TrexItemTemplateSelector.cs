/*
 * Picks the template for each item of the list from the main window's resources. A null item gets
 * the separator template and any other item gets the regular one.
 */
using System.Windows;
using System.Windows.Controls;

namespace UpgradeStudio.Extensions
{
    public class TrexItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var windows   = Application.Current.Windows;
            var template  = new DataTemplate();
            // If no MainWindow is open, the empty DataTemplate created above is returned.
            // FindResource throws when the key is missing.
            foreach (Window window in windows)
            {
                if (window.GetType() != typeof (MainWindow)) continue;
                if (item == null)
                {
                    template = window.FindResource("TrexListSeparatorDataTemplate") as DataTemplate;
                }
                else
                {
                    template = window.FindResource("TrexDataTemplate") as DataTemplate;
                }
            }
            return template;
        }
    }
}
