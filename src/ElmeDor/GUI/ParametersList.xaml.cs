/*
 * Lists parameter names from Parameters.sqlite3 under the given folder and lets the user add,
 * rename or delete them. Add and Edit open CreateEditParameter modally, and each handler reloads
 * the list from the database afterwards, since the dialogs write straight to the file. Every
 * handler swallows exceptions, so failures leave the list as it was.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for ParametersList.xaml
    /// </summary>
    public partial class ParametersList : Window
    {
        private string addressOfBases;
        private string baseName;

        public ParametersList(string addressOfBases, string baseName)
        {
            InitializeComponent();
            this.addressOfBases = addressOfBases;
            this.baseName = baseName;
            ParametersListBox.ItemsSource = getParameters();
        }

        private void AddParameterBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CreateEditParameter createEditParameter = new CreateEditParameter(this.addressOfBases, baseName);
                createEditParameter.ShowDialog();
                ParametersListBox.ItemsSource = getParameters();
            }
            catch { }
        }

        private void EditParameterBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected this ToString throws, and the empty catch turns the click
                // into a no-op; the same holds for Delete.
                string oldName = ParametersListBox.SelectedItem.ToString();
                CreateEditParameter createEditParameter = new CreateEditParameter(this.addressOfBases, baseName, oldName);
                createEditParameter.ShowDialog();
                ParametersListBox.ItemsSource = getParameters();
            }
            catch { }
        }

        private void DeleteParameterBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = ParametersListBox.SelectedItem.ToString();
                MessageBoxResult result = MessageBox.Show("Do you really want to delete this Parameter?", "Warning", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // The id is read before the Parameters row is deleted, because afterwards the
                    // name no longer resolves; Devices rows pointing at that id are removed first.
                    string parameterID = SoftDatabase.ReturnValue("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT id FROM Parameters WHERE parameter = '{0}';", EscapeSql(name)));
                    SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("DELETE FROM Devices WHERE parameter = '{0}';", EscapeSql(parameterID)));
                    SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("DELETE FROM Parameters WHERE parameter = '{0}';", EscapeSql(name)));
                }
                // The list is reloaded whether the user answered Yes or No.
                ParametersListBox.ItemsSource = getParameters();
            }
            catch { }
        }

        /// <summary>
        /// Returns an empty list when the database file is missing or the query throws, so the list
        /// box shows nothing instead of an error.
        /// </summary>
        private List<string> getParameters()
        {
            List<string> result = new List<string>();
            if(System.IO.File.Exists(addressOfBases + "\\Parameters.sqlite3"))
            {
                try
                {
                    result = SoftDatabase.ReturnList("Data Source=" + addressOfBases + "\\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                }
                catch (Exception) { }
            }
            return result;
        }

        /// <summary>
        /// Doubles single quotes; null passes through.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
