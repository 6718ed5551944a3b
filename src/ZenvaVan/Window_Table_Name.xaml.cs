/*
 * Collects a table name in a centered dialog, optionally prefilled by the caller. As the user
 * types, TextChanged replaces spaces, dots, hyphens and most punctuation with underscores and puts
 * the caret back. Either OK handler stores the text in a static field that getTableName reads
 * after the window closes. Only the second handler also sets DialogResult true, so with the first
 * a ShowDialog caller gets false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenvaVan
{
    /// <summary>
    /// Interaction logic for Window_Table_Name.xaml
    /// </summary>
    public partial class Window_Table_Name : Window
    {
        public Window_Table_Name()
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }

        /// <summary>
        /// Same as the parameterless constructor, but shows the given text as the starting name.
        /// </summary>
        public Window_Table_Name(string Text)
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            InitializeComponent();
            // Assigned after InitializeComponent, when the named TextBox exists.
            TextBox_Tablename.Text = Text;
        }
        private void TextBox_Tablename_TextChanged(object sender, TextChangedEventArgs e)
        {
            string new_string = TextBox_Tablename.Text;
            int caret = TextBox_Tablename.CaretIndex;
            // Example: sales-42 (Q1).v2 becomes sales_42__Q1__v2. Characters not listed here, such
            // as a comma or a question mark, pass through unchanged, and running the steps again
            // on the output changes nothing.
            new_string = new_string.Replace(" ", "_");
            new_string = new_string.Replace(".", "_");            
            new_string = new_string.Replace("-", "_");
            new_string = new_string.Replace("+", "_");
            new_string = new_string.Replace("=", "_");
            new_string = new_string.Replace("!", "_");
            new_string = new_string.Replace("@", "_");
            new_string = new_string.Replace("(", "_");
            new_string = new_string.Replace(")", "_");
            new_string = new_string.Replace("^", "_");
            new_string = new_string.Replace("{", "_");
            new_string = new_string.Replace("}", "_");
            new_string = new_string.Replace("[", "_");
            new_string = new_string.Replace("]", "_");
            new_string = new_string.Replace("`", "_");
            new_string = new_string.Replace("~", "_");
            new_string = new_string.Replace("#", "_");
            new_string = new_string.Replace("$", "_");
            new_string = new_string.Replace("%", "_");
            new_string = new_string.Replace("&", "_");
            new_string = new_string.Replace("*", "_");
            new_string = new_string.Replace("<", "_");
            new_string = new_string.Replace(">", "_");
            new_string = new_string.Replace("|", "_");
            new_string = new_string.Replace("/", "_");
            new_string = new_string.Replace(":", "_");
            new_string = new_string.Replace("\\", "_");
            new_string = new_string.Replace("\"", "_");
            new_string = new_string.Replace("'", "_");
            TextBox_Tablename.Text = new_string;
            // Assigning Text moves the caret. Each replacement swaps one character for one, so it
            // goes back where it was and typing continues there.
            TextBox_Tablename.CaretIndex = caret;
        }

         /// <summary>
         /// Closes without setting DialogResult, so a ShowDialog caller sees false even though
         /// getTableName already returns the new text.
         /// </summary>
         private void Button_OK_Tablename_Click(object sender, RoutedEventArgs e)
        {
            Table_Name = TextBox_Tablename.Text;
            this.Close();
        }

        /// <summary>
        /// Static, so all instances share it. It is empty until an OK handler runs, then holds the
        /// last name stored by any instance.
        /// </summary>
        private static string Table_Name = "";
        public string getTableName()
        {
            return Table_Name;
        }

        private void Button_OK_Tablename_Click_1(object sender, RoutedEventArgs e)
        {
            // Stored first, since setting DialogResult on a modal window already closes it.
            Table_Name = TextBox_Tablename.Text;
            base.DialogResult = true;
            this.Close();
        }

        private static bool IsTextAllowed(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9a-zA-Z_]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void TextBox_Tablename_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void TextBox_Tablename_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }
    }
}
