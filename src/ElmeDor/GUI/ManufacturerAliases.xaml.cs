/*
 * Lets the user view, search, add, edit and delete manufacturer alias pairs in the
 * ManufacturerAliases table of Parameters.sqlite3, and choose which alias is the default export
 * for each Name1. The constructor takes the database folder from settings or a folder picker,
 * makes sure the table exists, and then loads rows into allAliases and the grid. Add, edit and
 * delete each repeat that ensure-then-load pair afterwards, so the grid matches the database.
 * Searching filters allAliases in memory without a query. Checkbox clicks change memory and the
 * database together in one transaction, and a separate button copies the database file to a shared
 * folder.
 */
using ElmeDor.SQLite;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using WK.Libraries.BetterFolderBrowserNS;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for ManufacturerAliases.xaml
    /// </summary>
    public partial class ManufacturerAliases : Window
    {
        /// <summary>
        /// Folder that holds Parameters.sqlite3. It stays empty when the user cancels the folder
        /// picker.
        /// </summary>
        string databaseFolder = string.Empty;
        /// <summary>
        /// Unfiltered list of the loaded rows. Search and default-export toggling work from this
        /// list, while the grid may show only a filtered subset.
        /// </summary>
        List<ManufacturerAlias> allAliases = new List<ManufacturerAlias>();
        public ManufacturerAliases()
        {
            InitializeComponent();
            string path = Properties.Settings.Default.PathToDatabases;

            // A blank setting, the drive-root value or a folder that no longer exists all count as
            // unset and send the user to the picker.
            if (path == "" || path == @"C:\\" || !Directory.Exists(path))
            {
                BetterFolderBrowser folderBrowser = new BetterFolderBrowser();
                // Cancelling returns before anything loads, so the window opens with an empty grid
                // and databaseFolder left empty.
                if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Properties.Settings.Default.PathToDatabases = folderBrowser.SelectedPath;
                    // The setting is saved at once because UpdateDatabase and the import button
                    // read the setting directly instead of databaseFolder.
                    Properties.Settings.Default.Save();
                    databaseFolder = folderBrowser.SelectedPath;
                }
                else { return; }
            }
            else
            {
                databaseFolder = path;
            }

            // The table is created first when it is missing, so the SELECT in
            // LoadManufacturerAliases does not hit a database without it.
            CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
            LoadManufacturerAliases(Path.Combine(databaseFolder, "Parameters.sqlite3"));
        }
        /// <summary>
        /// Reads every row and replaces both allAliases and the grid source. allAliases gets its
        /// own list, so filtering never narrows the set that search works from. Both lists hold the
        /// same alias objects, so a change made through one shows in the other.
        /// </summary>
        private void LoadManufacturerAliases(string path)
        {
            string connectionString = $"Data Source={path};";
            List<ManufacturerAlias> aliases = new List<ManufacturerAlias>();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                string query = "SELECT Name1, Name2, UseAsDefaultExport FROM ManufacturerAliases;";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        // A NULL Name1 or Name2 comes back as DBNull, whose ToString gives an
                        // empty string, so loaded names are never null. The stored 0 or 1 becomes
                        // false or true.
                        aliases.Add(new ManufacturerAlias
                        {
                            Name1 = reader["Name1"].ToString(),
                            Name2 = reader["Name2"].ToString(),
                            UseAsDefaultExport = Convert.ToBoolean(reader["UseAsDefaultExport"])
                        });
                    }
                }
            }
            allAliases = new List<ManufacturerAlias>(aliases);
            ManufacturerAliasesDatagrid.ItemsSource = aliases;
        }
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This is a case-insensitive substring match on either name, so "ab" matches "ABC". An
            // empty box gives an empty filter, which every string contains, so all rows show
            // again.
            var filter = SearchTextBox.Text.Trim().ToLower();

            var filtered = allAliases.FindAll(a =>
                (a.Name1 != null && a.Name1.ToLower().Contains(filter)) ||
                (a.Name2 != null && a.Name2.ToLower().Contains(filter))
            );

            // The grid gets a new list each time, and allAliases itself is never narrowed.
            ManufacturerAliasesDatagrid.ItemsSource = filtered;
        }

        /// <summary>
        /// The dialog writes to the database itself. The grid is reloaded only when the dialog
        /// reports success.
        /// </summary>
        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            AddEditManufacturerAlias dialog = new AddEditManufacturerAlias(Path.Combine(databaseFolder, "Parameters.sqlite3"));
            if (dialog.ShowDialog() == true)
            {
                CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                LoadManufacturerAliases(Path.Combine(databaseFolder, "Parameters.sqlite3"));
            }
        }

        private void EditMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selected = ManufacturerAliasesDatagrid.SelectedItem as ManufacturerAlias;
            if (selected != null)
            {
                // This is the same dialog as Add, but it is also given the selected alias.
                var dialog = new AddEditManufacturerAlias(Path.Combine(databaseFolder, "Parameters.sqlite3"), selected);
                if (dialog.ShowDialog() == true)
                {
                    CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                    LoadManufacturerAliases(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                }
            }
        }

        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selected = ManufacturerAliasesDatagrid.SelectedItem as ManufacturerAlias;
            if (selected != null)
            {
                var result = MessageBox.Show(
                    "Are you sure you want to permanently delete the selected alias?",
                    "Delete Confirmation",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                {
                    string connectionString = $"Data Source={Path.Combine(databaseFolder, "Parameters.sqlite3")};";

                    using (var conn = new SQLiteConnection(connectionString))
                    {
                        conn.Open();

                        // Rows are matched by the Name1/Name2 pair, so every row that shares the
                        // pair is removed, not only the row that was clicked.
                        string query = @"
                    DELETE FROM ManufacturerAliases 
                    WHERE Name1 = @Name1 AND Name2 = @Name2;";

                        using (var cmd = new SQLiteCommand(query, conn))
                        {
                            cmd.Parameters.AddWithValue("@Name1", selected.Name1);
                            cmd.Parameters.AddWithValue("@Name2", selected.Name2);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                    LoadManufacturerAliases(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                }
            }
        }

        /// <summary>
        /// Creates ManufacturerAliases when it is absent, then lists its columns and writes to the
        /// console whether Name1, Name2 and UseAsDefaultExport have the expected types. The column
        /// check only reports, and a table with other columns is left as it is.
        /// </summary>
        public void CheckIfTableExists(string path)
        {
            string connectionString = $"Data Source={path};";

            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                // 1. Проверяем наличие таблицы
                string queryTable = @"
                SELECT name FROM sqlite_master 
                WHERE type='table' AND name='ManufacturerAliases';";

                bool tableExists = false;
                using (var cmd = new SQLiteCommand(queryTable, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    // Any row means the table exists. The query asks only for a table with this
                    // exact name.
                    tableExists = reader.HasRows;
                }

                // The CHECK limits UseAsDefaultExport to 0 or 1, which matches the bool conversion
                // used when loading.
                if (!tableExists)
                {
                    // Создаём новую таблицу с нужной структурой
                    string createQuery = @"
                    CREATE TABLE ManufacturerAliases (
                        Name1 TEXT,
                        Name2 TEXT,
                        UseAsDefaultExport INTEGER NOT NULL CHECK (UseAsDefaultExport IN (0,1))
                    );";
                    using (var cmd = new SQLiteCommand(createQuery, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    Console.WriteLine("Table 'ManufacturerAliases' has been created.");
                }
                else
                {
                    Console.WriteLine("Table 'ManufacturerAliases' already exists.");
                }

                // 2. Проверяем столбцы и их типы
                string queryInfo = "PRAGMA table_info(ManufacturerAliases);";

                bool hasName1 = false, hasName2 = false, hasUse = false;

                using (var cmd = new SQLiteCommand(queryInfo, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string colName = reader["name"].ToString();
                        // Declared types are compared upper-cased, so "text" also counts, but a
                        // type such as VARCHAR does not.
                        string colType = reader["type"].ToString().ToUpper();

                        if (colName == "Name1" && colType == "TEXT") hasName1 = true;
                        else if (colName == "Name2" && colType == "TEXT") hasName2 = true;
                        else if (colName == "UseAsDefaultExport" && colType == "INTEGER") hasUse = true;
                    }
                }

                if (hasName1 && hasName2 && hasUse)
                    Console.WriteLine("All required columns are present.");
                else
                    Console.WriteLine("Some required columns are missing or have wrong types.");
            }
        }

        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult answerQuestion = MessageBox.Show("Do you want to change the mode of the AVCAD Database Manager?", "Information", MessageBoxButton.YesNo);
            if (answerQuestion == MessageBoxResult.Yes)
            {
                // The new window is created before this one closes and is then shown modally.
                SelectUser selectUser = new SelectUser();
                Close();
                selectUser.ShowDialog();
            }
        }

        private void ManufacturerAliasesDatagrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selected = ManufacturerAliasesDatagrid.SelectedItem as ManufacturerAlias;
            if (selected != null)
            {
                var dialog = new AddEditManufacturerAlias(Path.Combine(databaseFolder, "Parameters.sqlite3"), selected);
                if (dialog.ShowDialog() == true)
                {
                    CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                    LoadManufacturerAliases(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                }
            }
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Keeps at most one default export per Name1. Checking one alias clears the others
            // that share its Name1, in memory and in the database.
            if (sender is CheckBox cb && cb.DataContext is ManufacturerAlias selected)
            {
                // Uses the full list, so rows a search hides change in memory as UpdateDatabase
                // changes every row with this Name1.
                var sameName1 = allAliases.Where(a => a.Name1 == selected.Name1);

                // Example: rows (A,X) and (A,Y), with (A,Y) checked. Checking (A,X) sets X to true
                // and Y to false in memory. UpdateDatabase then sets every A row to 0 and (A,X) to
                // 1.
                if (cb.IsChecked == true)
                {
                    foreach (var item in sameName1)
                        item.UseAsDefaultExport = item == selected;

                    UpdateDatabase(selected, true);
                }
                else
                {
                    // Unchecking changes only this row, so a Name1 can end up with no default at
                    // all.
                    selected.UseAsDefaultExport = false;

                    UpdateDatabase(selected, false);
                }
            }
        }


        /// <summary>
        /// Writes a default-export change. When checked, it clears the flag on every row with this
        /// Name1 and then sets it on the exact Name1/Name2 pair. When unchecked, it clears only
        /// that pair.
        /// </summary>
        private void UpdateDatabase(ManufacturerAlias selected, bool isChecked)
        {
            // Built from the saved setting rather than from databaseFolder. The constructor stores
            // the same folder in both.
            string connectionString = $"Data Source={Properties.Settings.Default.PathToDatabases}\\Parameters.sqlite3;Version=3;";

            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                // Both updates share one transaction, so the clear and the set become visible
                // together or not at all.
                using (var transaction = conn.BeginTransaction())
                using (var cmd = conn.CreateCommand())
                {
                    if (isChecked)
                    {
                        cmd.CommandText = "UPDATE ManufacturerAliases SET UseAsDefaultExport = 0 WHERE Name1 = @name1";
                        cmd.Parameters.AddWithValue("@name1", selected.Name1);
                        cmd.ExecuteNonQuery();


                        cmd.CommandText = @"UPDATE ManufacturerAliases 
                                    SET UseAsDefaultExport = 1 
                                    WHERE Name1 = @name1 AND Name2 = @name2";

                        // Cleared because @name1 is still bound from the first statement and would
                        // otherwise be added a second time.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@name1", selected.Name1);
                        cmd.Parameters.AddWithValue("@name2", selected.Name2);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        cmd.CommandText = @"UPDATE ManufacturerAliases 
                                    SET UseAsDefaultExport = 0 
                                    WHERE Name1 = @name1 AND Name2 = @name2";

                        cmd.Parameters.AddWithValue("@name1", selected.Name1);
                        cmd.Parameters.AddWithValue("@name2", selected.Name2);
                        cmd.ExecuteNonQuery();
                    }

                    // Disposing the transaction without Commit would roll the updates back.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Copies the settings folder's Parameters.sqlite3 into the shared library folder. It
        /// creates the file when absent and overwrites it otherwise, and both cases show the same
        /// success message.
        /// </summary>
        private void ParametersImportBTN_Click(object sender, RoutedEventArgs e)
        {
            string path = Properties.Settings.Default.PathToDatabases;
            try
            {
                if (!File.Exists(@"C:\Users\Public\SharedLibrary\Parameters.sqlite3"))
                {
                    File.Copy($@"{path}\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3");
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
                else
                {
                    // The shared copy is overwritten, so it stays as it was when the copy fails.
                    File.Copy($@"{path}\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3", true);
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing source file or a locked destination, is shown to
                // the user and nothing is rethrown.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
