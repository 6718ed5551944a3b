/*
 * Shows a list of table names in a modal picker and reports the choice back. Submit stores the
 * selected name and sets DialogResult to true before closing, while Cancel closes without setting
 * it, so callers should read GetSelectedTable only after ShowDialog returns true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for AllTables.xaml
    /// </summary>
    public partial class AllTables : Window
    {
        private string _selectedTable;

        public AllTables(List<string> tables)
        {
            InitializeComponent();
            TablesListBox.ItemsSource = tables;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // With no table picked, Submit does nothing and the window stays open.
            if (TablesListBox.SelectedItem == null) return;
            _selectedTable = TablesListBox.SelectedItem.ToString();
            DialogResult = true;
            Close();
        }

        public string GetSelectedTable()
        {
            // Stays null until Submit succeeds.
            return _selectedTable;
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
