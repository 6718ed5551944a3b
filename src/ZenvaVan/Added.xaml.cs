/*
 * Shows a centered notice window with the caller's text, closed by its one button without setting
 * a DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenvaVan
{
    /// <summary>
    /// Interaction logic for Added.xaml
    /// </summary>
    public partial class Added : Window
    {
        public Added(string Text)
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            InitializeComponent();
            // Text is set after InitializeComponent because the named TextBox exists only once the
            // markup is loaded.
            TextBox_Added.Text = Text;
        }

        private void BTN_Element_Added_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TextBox_Added_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
