/*
 * A modal name-entry dialog: the caller picks a constructor for the prompt, an optional starting
 * text and a configuration mode, shows the window, and after OK reads the text through
 * ReturnValue. While typing, TextChanged replaces unwanted characters with underscores and
 * PreviewKeyDown swallows the space key, both choosing their rules from the configuration.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ZenvaVan
{
    /// <summary>
    /// Interaction logic for EnterTheName.xaml
    /// </summary>
    public partial class EnterTheName : Window
    {
        /// <summary>
        /// Static, so both are shared by all instances; every constructor resets _configuration,
        /// but _returnValue keeps the text from the last OK in any instance.
        /// </summary>
        private static string _returnValue = "";
        private static string _configuration = "";

        public EnterTheName(string label)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _configuration = "";
            InitializeComponent();
            MainLabel.Content = label;
        }

        public EnterTheName(string label, string oldName)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _configuration = "";
            InitializeComponent();
            MainLabel.Content = label;
            InputTextBox.Text = oldName;
        }

        public EnterTheName(string label, string suggestion, string configuration)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Must be set before Text is assigned below, because that assignment raises
            // TextChanged, which reads _configuration. The other constructors start from no
            // configuration.
            _configuration = configuration;
            InitializeComponent();
            MainLabel.Content = label;
            InputTextBox.Text = suggestion;
        }

        /// <summary>
        /// The text is stored before closing so ReturnValue has it after ShowDialog returns true.
        /// </summary>
        private void Button_OK_Basename_Click(object sender, RoutedEventArgs e)
        {
            _returnValue = InputTextBox.Text;
            this.DialogResult = true;
            Close();
        }

        public string ReturnValue()
        {
            return _returnValue;
        }

        /// <summary>
        /// Rewrites the whole text on each change. 'Device' and 'Copy' replace only ? " ' and |;
        /// every other mode also replaces spaces, dots, slashes, brackets and other symbols, so 'my
        /// file.v2' becomes 'my_file_v2'. Each replacement is one character for one, so the length
        /// is unchanged and the saved caret index still fits; a nested TextChanged from the
        /// assignment finds nothing left to replace.
        /// </summary>
        private void TextBox_Basename_TextChanged(object sender, TextChangedEventArgs e)
        {
            int i = InputTextBox.CaretIndex;
            string s = InputTextBox.Text;
            if (_configuration == "Device" || _configuration == "Copy")
            {
                s = s.Replace("?", "_");
                s = s.Replace("\"", "_");
                s = s.Replace("\'", "_");
                s = s.Replace("|", "_");
            }
            else
            {
                s = s.Replace(" ", "_");
                s = s.Replace(".", "_");
                s = s.Replace("-", "_");
                s = s.Replace("+", "_");
                s = s.Replace("=", "_");
                s = s.Replace("!", "_");
                s = s.Replace("@", "_");
                s = s.Replace("(", "_");
                s = s.Replace(")", "_");
                s = s.Replace("^", "_");
                s = s.Replace("{", "_");
                s = s.Replace("}", "_");
                s = s.Replace("[", "_");
                s = s.Replace("]", "_");
                s = s.Replace("`", "_");
                s = s.Replace("~", "_");
                s = s.Replace("#", "_");
                s = s.Replace("$", "_");
                s = s.Replace("%", "_");
                s = s.Replace("&", "_");
                s = s.Replace("*", "_");
                s = s.Replace("<", "_");
                s = s.Replace(">", "_");
                s = s.Replace("|", "_");
                s = s.Replace("/", "_");
                s = s.Replace(":", "_");
                s = s.Replace("\\", "_");
                s = s.Replace("\"", "_");
                s = s.Replace("\'", "_");
            }
            InputTextBox.Text = s;
            InputTextBox.CaretIndex = i;
        }

        /// <summary>
        /// Blocks the typed space in every mode but 'Copy'; in 'Device' mode TextChanged keeps
        /// spaces, so pasted ones stay.
        /// </summary>
        private void TextBox_Basename_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_configuration != "Copy")
            {
                if (e.Key == Key.Space)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// True when the text has only ASCII letters, digits, underscore and dot; an empty string
        /// passes.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9a-zA-Z_.]"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void TextBox_Basename_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
    }
}
