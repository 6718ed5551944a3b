/*
 * User control for one editable layer name with an on/off toggle. Unchecking the toggle dims the
 * row to half opacity, and LayersGUI's OK handler reads that opacity as "leave this layer out".
 * Each text input rewrites certain punctuation already in the box to spaces or underscores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace ElmeDor.Layers
{
    /// <summary>
    /// Interaction logic for LayerRow.xaml
    /// </summary>
    public partial class LayerRow : UserControl
    {
        public LayerRow(string text)
        {
            InitializeComponent();
            LayerRowTextBox.Text = text;
        }

        private void StateTextBox_Click(object sender, RoutedEventArgs e)
        {
            if (StateTextBox.IsChecked == false)
            {
                // LayersGUI.OkBTN_Click compares opacity against exactly 0.50, so both values must
                // change together.
                this.Opacity= 0.50;
            }
            else this.Opacity = 1;
        }

        private void StateTextBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// PreviewTextInput fires before the new character is inserted, so the rewrite sees only
        /// the earlier text. For example, typing "a", ":" and then "b" gives "a b": the colon is
        /// replaced only when "b" is typed.
        /// </summary>
        private void LayerRowTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int index = LayerRowTextBox.CaretIndex;
            string text = LayerRowTextBox.Text;
            // Every replacement swaps one character for one character, so the length stays the
            // same and the saved caret index still points at the same place.
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace("\\", " ");
            text = text.Replace("?", " ");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            text = text.Replace("/", "_");
            text = text.Replace("!", "_");
            text = text.Replace(")", "_");
            LayerRowTextBox.Text = text;
            LayerRowTextBox.CaretIndex = index;
        }
    }
}
