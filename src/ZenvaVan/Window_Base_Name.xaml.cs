/*
 * Collects a base name in a centered dialog. As the user types, TextChanged turns spaces, quotes
 * and characters such as * ? < > | : / \ into underscores. OK stores the text in a static field
 * and closes with DialogResult true, and getBaseName reads that field after ShowDialog returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenvaVan
{
    /// <summary>
    /// Interaction logic for Window_Base_Name.xaml
    /// </summary>
    public partial class Window_Base_Name : Window
    {
        public Window_Base_Name()
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }

        private void Button_OK_Basename_Click(object sender, RoutedEventArgs e)
        {
            Database_Name = TextBox_Basename.Text;
            base.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Static, so every instance shares one value. It stays empty until an OK click and
        /// otherwise keeps the last name accepted by any instance.
        /// </summary>
        private static string Database_Name = "";
        public string getBaseName()
        {
            return Database_Name;
        }

        private void TextBox_Basename_TextChanged(object sender, TextChangedEventArgs e)
        {
            string new_string = TextBox_Basename.Text;
            int caret = TextBox_Basename.CaretIndex;
            // Example: typing my file?.db yields my_file_.db. Running these steps again on their
            // own output changes nothing, since underscores are never replaced.
            new_string = new_string.Replace(" ", "_");
            new_string = new_string.Replace("*", "_");
            new_string = new_string.Replace("?", "_");
            new_string = new_string.Replace("<", "_");
            new_string = new_string.Replace(">", "_");
            new_string = new_string.Replace("|", "_");
            new_string = new_string.Replace(":", "_");
            new_string = new_string.Replace("/", "_");
            new_string = new_string.Replace("\\", "_");
            new_string = new_string.Replace("\"", "_");
            new_string = new_string.Replace("'", "_");
            TextBox_Basename.Text = new_string;
            // Assigning Text moves the caret. Each replacement swaps one character for one, so it
            // goes back where it was and typing continues there.
            TextBox_Basename.CaretIndex = caret;
        }

        private void TextBox_Basename_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Dropping the key here stops a typed space. Spaces that arrive by paste are still
            // turned into underscores in TextChanged.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private static bool IsTextAllowed(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9a-zA-Z_.]"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void TextBox_Basename_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }
    }
}
