/*
 * Edits one output connector row: a layer from the given list, plus quantity, connector type and
 * description. Each text box cleans its text as it changes so the values fit the stored connector
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElmeDor.UserControls
{
    /// <summary>
    /// Логика взаимодействия для OutputConnectorRow.xaml
    /// </summary>
    public partial class OutputConnectorRow : UserControl
    {
        public OutputConnectorRow(List<string> Layers)
        {
            InitializeComponent();
            LayerOUT_ComboBox.ItemsSource = Layers;
            // Handling the paste command drops every paste, so the quantity only gets text that
            // passes the digit check in PreviewTextInput.
            QuantityOUT_TextBox.CommandBindings.Add(new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Paste, IgnorePaste));
        }

        private void LayerIN_TextBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void QuantityOUT_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The listed characters become underscores. The caret is put back because assigning
            // Text moves it, and the TextChanged this assignment may raise finds nothing left to
            // replace.
            int caret = QuantityOUT_TextBox.CaretIndex;
            var text = QuantityOUT_TextBox.Text;
            text = text.Replace(" ", "_");
            text = text.Replace("/", "_");
            text = text.Replace("\\", "_");
            text = text.Replace("<", "_");
            text = text.Replace(">", "_");
            text = text.Replace("*", "_");
            text = text.Replace("?", "_");
            text = text.Replace("|", "_");
            text = text.Replace(":", "_");
            text = text.Replace(";", "_");
            text = text.Replace("%", "_");
            text = text.Replace("#", "_");
            text = text.Replace("$", "_");
            text = text.Replace("&", "_");
            text = text.Replace(".", "_");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            QuantityOUT_TextBox.Text = text;
            QuantityOUT_TextBox.CaretIndex = caret;
        }

        private void QuantityOUT_TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Typed text containing any non-digit is rejected: "7" goes in, but "-" or "a" does
            // not.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }
        private void IgnorePaste(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void ConnOUT_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int caret = ConnOUT_TextBox.CaretIndex;
            // Over 8 characters the box turns yellow as a warning, but the text is kept.
            if (ConnOUT_TextBox.Text.Length > 8)
            {
                ConnOUT_TextBox.Background = Brushes.Yellow;
            }
            else
            {
                ConnOUT_TextBox.Background = Brushes.White;
            }
            var text = ConnOUT_TextBox.Text;
            // Underscore, '(', ':' and backslash are the separators of the stored
            // "layer:count_type(description" entries joined by '\', so they become spaces here;
            // quotes become underscores.
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace(@"\", " ");
            text = text.Replace(@"?", " ");
            text = text.Replace(@"""", "_");
            text = text.Replace(@"'", "_");
            ConnOUT_TextBox.Text = text;
            ConnOUT_TextBox.CaretIndex = caret;
        }

        private void DescrOUT_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int caret = DescrOUT_TextBox.CaretIndex;
            var text = DescrOUT_TextBox.Text;
            // Cleaned the same way as the connector type: the separators of the stored entry and
            // '?' become spaces and quotes become underscores, with the caret restored.
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace(@"\", " ");
            text = text.Replace(@"?", " ");
            text = text.Replace(@"""", "_");
            text = text.Replace(@"'", "_");
            DescrOUT_TextBox.Text = text;
            DescrOUT_TextBox.CaretIndex = caret;
        }
    }
}
