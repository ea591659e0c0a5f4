using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace UpgradeStudio.View
{
    /// <summary>
    /// A toggle button showing an image (the sign-in button that opens the sign-in popup).
    /// </summary>
    public class ImageToggleButton : ToggleButton
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(ImageToggleButton));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
