using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElmeDor.UserControls
{
    /// <summary>
    /// Логика взаимодействия для UC2.xaml
    /// </summary>
    public partial class UC2 : UserControl
    {
        public UC2(List<string> Layers)
        {
            InitializeComponent();
            LayerOUT_ComboBox.ItemsSource = Layers;
            // Pasting into the quantity box is handled and dropped, so only typed digits reach it.
            QuantityOUT_TextBox.CommandBindings.Add(new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Paste, Foo));
        }

        private void LayerIN_TextBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void QuantityOUT_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int idx = QuantityOUT_TextBox.CaretIndex;
            var box = QuantityOUT_TextBox.Text;
            // These replacements come after input is already limited to digits, so they only
            // affect text set from code. Every replacement is one character for one, so the
            // restored caret index stays within range.
            box = box.Replace(" ", "_");
            box = box.Replace("/", "_");
            box = box.Replace("\\", "_");
            box = box.Replace("<", "_");
            box = box.Replace(">", "_");
            box = box.Replace("*", "_");
            box = box.Replace("?", "_");
            box = box.Replace("|", "_");
            box = box.Replace(":", "_");
            box = box.Replace(";", "_");
            box = box.Replace("%", "_");
            box = box.Replace("#", "_");
            box = box.Replace("$", "_");
            box = box.Replace("&", "_");
            box = box.Replace(".", "_");
            box = box.Replace("\"", "_");
            box = box.Replace("'", "_");
            // Setting Text raises TextChanged again. The second pass finds nothing to replace, so
            // the handler does not loop.
            QuantityOUT_TextBox.Text = box;
            QuantityOUT_TextBox.CaretIndex = idx;
        }

        private void QuantityOUT_TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            TextBox sizex = sender as TextBox;
            // Any typed text containing a non-digit is rejected as a whole.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }
        private void Foo(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void ConnOUT_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int idx = ConnOUT_TextBox.CaretIndex;
            // Text longer than 8 characters is only highlighted, never cut.
            if (ConnOUT_TextBox.Text.Length > 8)
            {
                ConnOUT_TextBox.Background = Brushes.Yellow;
            }
            else
            {
                ConnOUT_TextBox.Background = Brushes.White;
            }
            var box = ConnOUT_TextBox.Text;
            box = box.Replace("_", " ");
            box = box.Replace("(", " ");
            box = box.Replace(":", " ");
            box = box.Replace(@"\", " ");
            box = box.Replace(@"?", " ");
            // Double and single quotes become '_' here, while '_' itself becomes a space. So a
            // quote ends up as '_' and is not changed again on the next pass.
            box = box.Replace(@"""", "_");
            box = box.Replace(@"'", "_");
            ConnOUT_TextBox.Text = box;
            ConnOUT_TextBox.CaretIndex = idx;
        }

        private void DescrOUT_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int idx = DescrOUT_TextBox.CaretIndex;
            var box = DescrOUT_TextBox.Text;
            // Same cleaning rules as the connector box, but without the length highlight.
            box = box.Replace("_", " ");
            box = box.Replace("(", " ");
            box = box.Replace(":", " ");
            box = box.Replace(@"\", " ");
            box = box.Replace(@"?", " ");
            box = box.Replace(@"""", "_");
            box = box.Replace(@"'", "_");
            DescrOUT_TextBox.Text = box;
            DescrOUT_TextBox.CaretIndex = idx;
        }
    }
}
