/*
 * Shows a confirmation window centered on screen with the caller's text. Yes sets DialogResult to
 * true before closing, while No closes without setting it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor
{
    /// <summary>
    /// Interaction logic for AreYouSure.xaml
    /// </summary>
    public partial class AreYouSure : Window
    {
        public AreYouSure(string Text)
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            InitializeComponent();
            TextBox_Delete.Text = Text;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Delete_Yes_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Leaving DialogResult unset makes a modal ShowDialog return false.
        /// </summary>
        private void Delete_No_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
