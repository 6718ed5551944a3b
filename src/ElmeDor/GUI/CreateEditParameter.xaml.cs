/*
 * Adds or renames one entry in the Parameters table of Parameters.sqlite3 under the given folder.
 * The constructor chosen decides the mode: the two-argument one creates, and the three-argument
 * one edits and prefills the text box with the old name. Submit writes the change and closes the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for CreateEditParameter.xaml
    /// </summary>
    public partial class CreateEditParameter : Window
    {
        bool create = true;
        private string addressOfBases;
        private string baseName;
        private string oldName;

        public CreateEditParameter(string addressOfBases, string baseName)
        {
            InitializeComponent();
            this.addressOfBases = addressOfBases;
            this.baseName = baseName;
            this.create = true;
        }

        public CreateEditParameter(string addressOfBases, string baseName, string oldName)
        {
            InitializeComponent();
            this.addressOfBases = addressOfBases;
            this.baseName = baseName;
            this.oldName = oldName;
            this.create = false;
            ParameterTitleTextBox.Text = oldName;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (create)
            {
                // The INSERT ... SELECT WHERE NOT EXISTS form skips the insert when the name is
                // already present, so a duplicate name is not added.
                SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("INSERT INTO Parameters(parameter) SELECT '{0}' WHERE NOT EXISTS(SELECT 1 FROM Parameters WHERE parameter = '{0}');", EscapeSql(ParameterTitleTextBox.Text)));
            }
            else
            {
                SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("UPDATE Parameters SET parameter = '{0}' WHERE parameter = '{1}';", EscapeSql(ParameterTitleTextBox.Text), EscapeSql(oldName)));
            }
            this.Close();
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted SQL literal, e.g. a'b becomes
        /// a''b; null passes through.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
