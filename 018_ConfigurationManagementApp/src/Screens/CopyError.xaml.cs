/*
 * Dialog that asks how to handle a configuration that already exists during a copy: overwrite it,
 * skip it, or rename the copy. The caller reads UserOption, IsOkPressed and RenameConfig after the
 * dialog returns. Each radio handler records its choice, clears RenameConfig and enables the name
 * box only for Rename. OK checks a rename for characters that are not allowed in file names and
 * then hides the window, so the fields stay readable.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using CMA.LanguageResources;
using ConfigurationManagementApp.BaseClasses;


namespace ConfigurationManagementApp.Screens
{
    /// <summary>
    /// Interaction logic for CopyError.xaml
    /// </summary>
    public partial class CopyError
    {
        /// <summary>
        /// Remains None until one of the radio button handlers runs.
        /// </summary>
        public Selected UserOption;
        public bool IsOkPressed;
        /// <summary>
        /// Holds the typed text after OK, with leading whitespace removed.
        /// </summary>
        public string RenameConfig = "";
        


        /// <summary>
        /// Initializes a new instance of the CopyError class.
        /// </summary>
        public CopyError()
        {
            InitializeComponent();

            UserOption = Selected.None;
            // Overwrite is the choice already selected when the dialog opens.
            RBtnOverwrite.IsChecked = true;
            Title= CMA_LanguageResource.CopyConfiguration;
            RBtnOverwrite.Content = CMA_LanguageResource.CopyOverwriteOption;
            RBtnSkip.Content = CMA_LanguageResource.CopySkipOption;
            RBtnRename.Content = CMA_LanguageResource.CopyRenameOption;
            CpyBtn.Content= CMA_LanguageResource.Ok;
            CancelBtn.Content= CMA_LanguageResource.Cancel;
        }

        private void RBtnRename_Checked(object sender, RoutedEventArgs e)
        {
            UserOption = Selected.Rename;
            TxtName.IsEnabled = true;
            RenameConfig = "";
        }

        private void RBtnSkip_Checked(object sender, RoutedEventArgs e)
        {
            UserOption = Selected.Skip;
            TxtName.IsEnabled = false;
            RenameConfig = "";
        }

        private void RBtnOverwrite_Checked(object sender, RoutedEventArgs e)
        {
            UserOption = Selected.Overwrite;
            TxtName.IsEnabled = false;
            RenameConfig = "";
        }



        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only leading whitespace is trimmed; trailing spaces stay in the name.
            RenameConfig = TxtName.Text.TrimStart();
            if (UserOption == Selected.Rename)
            {
                char[] arr = Path.GetInvalidFileNameChars();
                // Removes every invalid file name character. For example, "a:b" becomes "ab",
                // which differs from the input, so the name is rejected.
                var finalStr = arr.Aggregate(RenameConfig, (current, c) => current.Replace(c.ToString(), string.Empty));

                if (!finalStr.Equals(RenameConfig))
                {
                    MessageBox.Show((ConfigurationManagementApp.Properties.Resources.Invalid_FileName_Entry + "\\  /  :  ?  \"  <  >  |  *"), CMA_LanguageResource.CopyConfiguration, MessageBoxButton.OK, MessageBoxImage.Hand);
                    TxtName.Focus();
                    // The dialog stays open so the user can correct the name.
                    return;
                }
            }
            IsOkPressed = true;
            // Hiding instead of closing keeps the dialog object available to the caller; Cancel
            // closes it and leaves IsOkPressed false.
            Hide();
        }        

        private  void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
    }
}
