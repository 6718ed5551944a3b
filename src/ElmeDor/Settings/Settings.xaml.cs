/*
 * Code-behind for a settings window that stores which premium server is chosen and lets the user
 * switch the program's mode. The constructor ticks the radio button matching the saved
 * PremiumServer value, each button's Checked handler writes its own value back and saves the
 * settings at once, and the mode button hands over to a user-selection dialog.
 */
using ElmeDor.GUI;
using System.Windows;

namespace ElmeDor.Settings
{
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();

            // Any stored value other than YANDEX or DROPBOX, including an unset one, shows
            // Nextcloud as chosen.
            if (Properties.Settings.Default.PremiumServer == "YANDEX")
            {
                YandexRbtn.IsChecked = true;
            }
            else if (Properties.Settings.Default.PremiumServer == "DROPBOX")
            {
                DropboxRbtn.IsChecked = true;
            }
            else
            {
                NextcloudRbtn.IsChecked = true;
            }
        }

        #region Создание портабельного комплекта обновлений

        private void CreateKitBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion Создание портабельного комплекта обновлений

        #region Меню

        private void YandexRbtn_Checked(object sender, RoutedEventArgs e)
        {
            // The IsChecked test limits the write to the moment this button really is checked;
            // Save persists the choice immediately rather than when the window closes.
            if (YandexRbtn.IsChecked == true)
            {
                Properties.Settings.Default.PremiumServer = "YANDEX";
                Properties.Settings.Default.Save();
            }
        }

        private void DropboxRbtn_Checked(object sender, RoutedEventArgs e)
        {
            if (DropboxRbtn.IsChecked == true)
            {
                Properties.Settings.Default.PremiumServer = "DROPBOX";
                Properties.Settings.Default.Save();
            }
        }

        private void NextcloudRbtn_Checked(object sender, RoutedEventArgs e)
        {
            if (NextcloudRbtn.IsChecked == true)
            {
                Properties.Settings.Default.PremiumServer = "NEXTCLOUD";
                Properties.Settings.Default.Save();
            }
        }



        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            var messageResult = MessageBox.Show("Do you want to change mode of the AVCAD Database Manager?", "Information", MessageBoxButton.YesNo);
            if (messageResult == MessageBoxResult.Yes)
            {
                var selectUser = new SelectUser();
                // The settings window is closed before the selection dialog is shown, so it is not
                // left open behind the modal dialog that ShowDialog blocks on.
                this.Close();
                selectUser.ShowDialog();
            }
        }

        #endregion Меню
    }
}
