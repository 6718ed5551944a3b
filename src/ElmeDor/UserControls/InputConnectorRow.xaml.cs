/*
 * Shows a simpler connector row with a layer combo box and quantity, connector and description
 * text boxes, each filtered as it is typed. Unlike the canvas row, its quantity accepts digits
 * only, and no edit here refreshes a host window or touches a canvas.
 */
using ElmeDor.Additional;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ElmeDor.UserControls
{
    /// <summary>
    /// Логика взаимодействия для InputConnectorRow.xaml
    /// </summary>
    public partial class InputConnectorRow : UserControl
    {
        public InputConnectorRow(List<string> Layers)
        {
            InitializeComponent();
            LayerIN_ComboBox.ItemsSource = Layers;
            // Paste is blocked on the quantity box so that the digit-only input filter cannot be
            // bypassed.
            QuantityIN_TextBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, IgnorePaste));
        }

        private void QuantityIN_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each replacement swaps one character for one, so the restored caret index still
            // matches the text after Text is reassigned.
            int caret = QuantityIN_TextBox.CaretIndex;
            string text = QuantityIN_TextBox.Text;
            text = text.Replace(" ", "_");
            text = text.Replace("/", "_");
            text = text.Replace(@"\", "_");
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
            QuantityIN_TextBox.Text = text;
            QuantityIN_TextBox.CaretIndex = caret;
        }
        private void ConnIN_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int caret = ConnIN_TextBox.CaretIndex;
            // Text of more than eight characters turns the box yellow as a warning, without
            // trimming it.
            if (ConnIN_TextBox.Text.Length > 8)
            {
                ConnIN_TextBox.Background = Brushes.Yellow;
            }
            else { ConnIN_TextBox.Background = Brushes.White; }
            string text = ConnIN_TextBox.Text;
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace(@"\", " ");
            text = text.Replace("?", " ");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            ConnIN_TextBox.Text = text;
            ConnIN_TextBox.CaretIndex = caret;
        }
        private void QuantityIN_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Any non-digit character in the typed text cancels the input, so hyphens and ranges
            // cannot be entered here.
            e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9]+");
        }

        private void IgnorePaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void DescrIN_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Underscore, parenthesis, colon, backslash and question mark become spaces, and
            // quotes become underscores, keeping the length and therefore the caret position.
            int caret = DescrIN_TextBox.CaretIndex;
            string text = DescrIN_TextBox.Text;
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace(@"\", " ");
            text = text.Replace("?", " ");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            DescrIN_TextBox.Text = text;
            DescrIN_TextBox.CaretIndex = caret;
        }
    }
}
