/*
 * Code-behind for a login control that keeps visual state the markup does not: it focuses the
 * username box when the login popup opens, outlines each error message's border in red while that
 * message is visible, shows or hides the password watermark, and forwards each password change to
 * the data context as a SecureString.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private void LoginPopup_Opened(object sender, System.EventArgs e)
        {
            UserNameTextBox.Focus();
        }

        private void UsernameErrorTextBlock_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only Collapsed gives a transparent border, so a Hidden error text still shows a red
            // outline.
            UsernameErrorBorder.BorderBrush = UsernameErrorTextBlock.Visibility == Visibility.Collapsed
            ? Brushes.Transparent
            : Brushes.Red;
        }

        private void PasswordErrorTextBlock_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordErrorBorder.BorderBrush = PasswordErrorTextBlock.Visibility == Visibility.Collapsed
            ? Brushes.Transparent
            : Brushes.Red;
        }

        private void UsernameBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // When the username box takes focus, the watermark returns only if the password box is
            // empty or whitespace, so the hint never covers typed characters.
            if (!string.IsNullOrWhiteSpace(PasswordBox.Password))
            {
                PasswordWatermark.Visibility = Visibility.Hidden;
            }
            else
            {
                PasswordWatermark.Visibility = Visibility.Visible;
            }
        }

        private void PasswordBox_OnGotFocusBox(object sender, RoutedEventArgs e)
        {
            PasswordWatermark.Visibility = Visibility.Hidden;
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var password = PasswordBox.SecurePassword;
            // Because the call is resolved at runtime, the data context must expose a
            // SetPasswordCommand with a one-argument Execute; otherwise each password change
            // throws.
            dynamic dynamicDataContext = DataContext;
            dynamicDataContext.SetPasswordCommand.Execute(password);
        }

        private void SignInButton_OnClick(object sender, RoutedEventArgs e)
        {
            PasswordWatermark.Visibility = Visibility.Hidden;
        }

        private void LogoutButton_OnClick(object sender, RoutedEventArgs e)
        {
            PasswordBox.SecurePassword.Clear();
            PasswordBox.Password = string.Empty;
            UserNameTextBox.Text = string.Empty;
            PasswordWatermark.Visibility = Visibility.Visible;
        }
    }
}
