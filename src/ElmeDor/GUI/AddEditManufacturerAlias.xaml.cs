/*
 * Dialog that adds an alias row to the ManufacturerAliases table of the SQLite file given as a
 * path, or changes an existing one. The manufacturer choices come from the .xml file names in the
 * folder held by the PathToDatabases setting, which need not be the folder of that SQLite path.
 * The two-argument constructor loads an existing row, keeps its pair for the later UPDATE and
 * switches to edit mode. On submit the trimmed pair is checked for duplicates and then written;
 * any exception is shown and leaves the dialog open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Controls;

namespace ElmeDor.GUI
{
    public partial class AddEditManufacturerAlias : Window
    {
        private string databasePath = string.Empty;
        /// <summary>
        /// Makes submit run UPDATE instead of INSERT; only the edit constructor sets it.
        /// </summary>
        private bool edit = false;
        /// <summary>
        /// Name1 and Name2 of the row being edited form the WHERE key of the UPDATE; both stay null
        /// in add mode, which the duplicate checks rely on.
        /// </summary>
        private string originalDatabase = null;
        private string originalAlias = null;
        private bool originalExport = false;
        public AddEditManufacturerAlias(string path)
        {
            InitializeComponent();
            databasePath = path;
            List<string> list = GetManufacturers();
            ManufacturerComboBox.ItemsSource = list;
        }
        public AddEditManufacturerAlias(string path, ManufacturerAlias manufacturerAlias)
        {
            InitializeComponent();
            databasePath = path;
            ManufacturerTextBox.Text = manufacturerAlias.Name2;
            List<string> list = GetManufacturers();
            ManufacturerComboBox.ItemsSource = list;
            // The selection is matched by value among the file names, so a Name1 with no matching
            // .xml file leaves nothing selected.
            ManufacturerComboBox.SelectedItem = manufacturerAlias.Name1;
            originalDatabase = manufacturerAlias.Name1;
            originalAlias = manufacturerAlias.Name2;
            originalExport = manufacturerAlias.UseAsDefaultExport;
            edit = true;
        }

        /// <summary>
        /// Gives each .xml file name without its extension, so Kramer.xml becomes Kramer; the
        /// folder must exist, or GetFiles throws into the calling constructor.
        /// </summary>
        private List<string> GetManufacturers()
        {
            List<string> list = new List<string>();
            string databasesDirectory = Properties.Settings.Default.PathToDatabases;

            List<string> filesList = Directory.GetFiles(databasesDirectory, "*.xml")
                .Where(f => Path.GetFileName(f) != "Parameters.sqlite3")
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .ToList();
            list.AddRange(filesList);
            return list;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, SelectedItem is null and this line throws before the
                // empty check; the catch below then shows that exception's message.
                string manufacturerSelected = ManufacturerComboBox.SelectedItem.ToString().Trim();
                string alias = ManufacturerTextBox.Text.Trim();
                string dbConnectionString = $@"Data Source={databasePath};";

                // Check if any required field is empty
                if (string.IsNullOrEmpty(manufacturerSelected) || string.IsNullOrEmpty(alias))
                {
                    MessageBox.Show("Database and Alias are required.");
                    return; // Abort the operation
                }

                using (var connection = new SQLiteConnection(dbConnectionString))
                {
                    connection.Open();
                    string checkQuery = @"
SELECT COUNT(*) FROM ManufacturerAliases
WHERE Name1 = @Name1 AND Name2 = @Name2;";
                    // Stays null when the scalar is null or DBNull, and both duplicate checks then
                    // let the write go ahead.
                    int? existingCount = null;

                    using (var checkCommand = new SQLiteCommand(checkQuery, connection))
                    {
                        checkCommand.Parameters.AddWithValue("@Name1", manufacturerSelected);
                        checkCommand.Parameters.AddWithValue("@Name2", alias);
                        object result = checkCommand.ExecuteScalar();

                        if (result != null && result != DBNull.Value)
                            existingCount = Convert.ToInt32(result);
                    }
                    bool existFlag = true;
                    if (originalDatabase == null || originalAlias == null) existFlag = false;

                    // Edit mode only: rejects a pair that already exists unless it is the
                    // unchanged pair being edited.
                    if (existingCount != null && existingCount > 0 && existFlag && (originalDatabase != manufacturerSelected || originalAlias != alias))
                    {
                        MessageBox.Show("This entry already exists", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The same test without the edit condition, so it also covers add mode, where
                    // the null originals never equal the trimmed strings and any existing row is
                    // rejected. Editing Kramer/KR to Kramer/KR finds count 1 but equal originals,
                    // so it goes on to an UPDATE that changes nothing.
                    if (existingCount != null && existingCount > 0 && (originalDatabase != manufacturerSelected || originalAlias != alias))
                    {
                        MessageBox.Show("This entry already exists.", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (edit)
                    {
                        // Finds the row by its old pair and leaves UseAsDefaultExport unchanged.
                        string updateQuery = @"
UPDATE ManufacturerAliases 
SET Name1 = @Name1, Name2 = @Name2
WHERE Name1 = @OldDatabase and Name2 = @OldAlias;";
                        using (var updateCommand = new SQLiteCommand(updateQuery, connection))
                        {
                            updateCommand.Parameters.AddWithValue("@Name1", manufacturerSelected);
                            updateCommand.Parameters.AddWithValue("@Name2", alias);
                            updateCommand.Parameters.AddWithValue("@OldDatabase", originalDatabase);
                            updateCommand.Parameters.AddWithValue("@OldAlias", originalAlias);

                            updateCommand.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        string insertQuery = @"
INSERT INTO ManufacturerAliases (Name1, Name2, UseAsDefaultExport) 
VALUES (@Name1, @Name2, @UseAsDefaultExport);";
                        using (var insertCommand = new SQLiteCommand(insertQuery, connection))
                        {
                            insertCommand.Parameters.AddWithValue("@Name1", manufacturerSelected);
                            insertCommand.Parameters.AddWithValue("@Name2", alias);
                            // New rows start with UseAsDefaultExport set to the text 0.
                            insertCommand.Parameters.AddWithValue("@UseAsDefaultExport", "0");

                            insertCommand.ExecuteNonQuery();
                        }
                    }
                }

                // Reached only after the write ran without throwing, so the caller gets true only
                // for a saved entry.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
