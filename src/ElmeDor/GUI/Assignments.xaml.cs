/*
 * Main window listing the rows of the Assignments table in Parameters.sqlite3 inside a database
 * folder. The folder comes from the application settings or, if that setting is unusable, from a
 * folder picked by the user and saved back. At startup the table is created if absent and loaded
 * into the grid, with an in-memory copy kept for text filtering. Add, edit (menu or double-click)
 * and delete either open AddEditAssignment or run a DELETE, then repeat the table check and
 * reload. Another button copies the database file to a shared folder, and the mode button returns
 * to user selection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WK.Libraries.BetterFolderBrowserNS;

namespace ElmeDor.GUI
{
    public partial class Assignments : Window
    {
        /// <summary>
        /// Set in the constructor. It stays empty if the folder dialog is cancelled, and later
        /// handlers still combine it into the database path as it is.
        /// </summary>
        string databaseFolder = string.Empty;
        /// <summary>
        /// Full unfiltered list from the last load. Search filters this list, so typing never
        /// queries the database.
        /// </summary>
        List<Assignment> allAssignments = new List<Assignment>();

        /// <summary>
        /// Row shape shared with AddEditAssignment, which imports it with using static. Its
        /// properties match the table's four columns by name.
        /// </summary>
        public class Assignment
        {
            public string Family { get; set; }
            public string Manufacturer { get; set; }
            public string Model { get; set; }
            public string Description { get; set; }
        }

        public Assignments()
        {
            InitializeComponent();

            string path = Properties.Settings.Default.PathToDatabases;

            // The saved path is used only when it is non-empty, differs from the literal compared
            // here and names an existing directory. Otherwise the folder browser asks, and the
            // choice is saved to settings.
            if (path == "" || path == @"C:\\" || !Directory.Exists(path))
            {
                BetterFolderBrowser bfb = new BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Properties.Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Properties.Settings.Default.Save();
                    databaseFolder = bfb.SelectedPath;
                }
                else
                {
                    // Cancelling returns before the table check and load, leaving the grid empty
                    // and databaseFolder empty.
                    return;
                }
            }
            else
            {
                databaseFolder = path;
            }
            // The table check runs first so the SELECT in LoadAssignments finds the table even in
            // a database that lacked it.
            CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
            LoadAssignments(Path.Combine(databaseFolder, "Parameters.sqlite3"));
        }

        public void CheckIfTableExists(string path)
        {
            string connectionString = $"Data Source={path};";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                // Check if the table exists
                string checkTableQuery = @"
                SELECT name FROM sqlite_master 
                WHERE type='table' AND name='Assignments';";

                bool tableExists = false;
                using (SQLiteCommand cmd = new SQLiteCommand(checkTableQuery, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // HasRows is enough because the query returns at most one row for that
                        // table name.
                        tableExists = reader.HasRows;
                    }
                }

                if (!tableExists)
                {
                    // Table does not exist: create it
                    string createTableQuery = @"
                    CREATE TABLE Assignments (
                        Family TEXT,
                        Manufacturer TEXT,
                        Model TEXT,
                        Description TEXT
                    );";

                    using (SQLiteCommand cmd = new SQLiteCommand(createTableQuery, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    Console.WriteLine("Table 'Assignments' has been created.");
                }
                else
                {
                    Console.WriteLine("Table 'Assignments' already exists.");
                }

                // Check the existence of the fields and if the data type is TEXT
                string getColumnsInfoQuery = "PRAGMA table_info(Assignments);";

                bool hasManufacturer = false;
                bool hasModel = false;
                bool hasDescription = false;

                using (SQLiteCommand cmd = new SQLiteCommand(getColumnsInfoQuery, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string columnName = reader["name"].ToString();
                            // Upper-casing lets a declared type of "text" count as TEXT; any other
                            // declared type, such as VARCHAR, counts as wrong.
                            string columnType = reader["type"].ToString().ToUpper();

                            if (columnName == "Manufacturer" && columnType == "TEXT")
                                hasManufacturer = true;
                            else if (columnName == "Model" && columnType == "TEXT")
                                hasModel = true;
                            else if (columnName == "Description" && columnType == "TEXT")
                                hasDescription = true;
                        }
                    }
                }

                if (hasManufacturer && hasModel && hasDescription)
                    Console.WriteLine("All required columns are present.");
                else
                    Console.WriteLine("Some required columns are missing or have wrong types.");
            }
        }

        /// <summary>
        /// Reads every row with no ORDER BY. ToString turns NULL columns into empty strings, so
        /// every loaded Assignment has non-null properties.
        /// </summary>
        private void LoadAssignments(string path)
        {
            string connectionString = $"Data Source={path};";
            List<Assignment> assignmentsList = new List<Assignment>();

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                string selectQuery = "SELECT Family, Manufacturer, Model, Description FROM Assignments;";

                using (SQLiteCommand cmd = new SQLiteCommand(selectQuery, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            assignmentsList.Add(new Assignment
                            {
                                Family = reader["Family"].ToString(),
                                Manufacturer = reader["Manufacturer"].ToString(),
                                Model = reader["Model"].ToString(),
                                Description = reader["Description"].ToString()
                            });
                        }
                    }
                }
            }

            // allAssignments gets its own list, so the grid's list and the filter source are
            // separate instances.
            allAssignments = new List<Assignment>(assignmentsList);

            // Binding the full list means a reload clears any active filter, even though
            // SearchTextBox keeps its text.
            AssignmentsDatagrid.ItemsSource = assignmentsList;
        }

        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            // The current window closes before the selection window opens modally; ShowDialog then
            // blocks this handler until that window closes.
            MessageBoxResult result = MessageBox.Show("Do you want to change the mode of the GALRIRIO Database Manager?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SelectUser window = new SelectUser();
                this.Close();
                window.ShowDialog();
            }
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both sides are lower-cased, so matching ignores case: the filter "ab" matches Model
            // "XAB-1". An empty or blank filter is contained in every string, so all rows come
            // back. Family is not searched.
            string filter = SearchTextBox.Text.Trim().ToLower();

            var filtered = allAssignments.FindAll(a =>
                (a.Manufacturer != null && a.Manufacturer.ToLower().Contains(filter)) ||
                (a.Model != null && a.Model.ToLower().Contains(filter)) ||
                (a.Description != null && a.Description.ToLower().Contains(filter)));

            AssignmentsDatagrid.ItemsSource = filtered;
        }

        private void ParametersImportBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Replaces the shared copy with the working database. Both branches end in the
                // same copy; an existing copy is overwritten, so it stays as it was when the copy
                // fails, and the error is shown.
                if (!File.Exists(@"C:\Users\Public\SharedLibrary\Parameters.sqlite3"))
                {
                    File.Copy(databaseFolder + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3");
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
                else
                {
                    File.Copy(databaseFolder + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3", true);
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Only a true DialogResult triggers the table check and reload. Cancelling or closing the
        /// dialog leaves the grid as it is.
        /// </summary>
        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            var addEditWindow = new AddEditAssignment(Path.Combine(databaseFolder, "Parameters.sqlite3"));
            if (addEditWindow.ShowDialog() == true)
            {
                CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                LoadAssignments(Path.Combine(databaseFolder, "Parameters.sqlite3"));
            }
        }

        private void EditMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, or a selection that is not an Assignment, the handler does
            // nothing.
            var selected = AssignmentsDatagrid.SelectedItem as Assignment;
            if (selected != null)
            {
                var addEditWindow = new AddEditAssignment(Path.Combine(databaseFolder, "Parameters.sqlite3"), selected);
                if (addEditWindow.ShowDialog() == true)
                {
                    CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                    LoadAssignments(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                }
            }
        }

        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selected = AssignmentsDatagrid.SelectedItem as Assignment;
            if (selected != null)
            {
                var result = MessageBox.Show($"Are you sure you want to delete '{selected.Manufacturer} - {selected.Model}'?",
                                            "Delete Confirmation",
                                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Yes)
                {
                    // The DELETE matches Manufacturer and Model only. With rows (A, X, d1) and (A,
                    // X, d2), deleting either one removes both, whatever their Description or
                    // Family.
                    string connectionString = $"Data Source={Path.Combine(databaseFolder, "Parameters.sqlite3")};";
                    using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                    {
                        conn.Open();
                        string deleteQuery = @"
                    DELETE FROM Assignments 
                    WHERE Manufacturer = @Manufacturer AND Model = @Model;";

                        using (SQLiteCommand cmd = new SQLiteCommand(deleteQuery, conn))
                        {
                            cmd.Parameters.AddWithValue("@Manufacturer", selected.Manufacturer);
                            cmd.Parameters.AddWithValue("@Model", selected.Model);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                    LoadAssignments(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                }
            }
        }

        /// <summary>
        /// Same flow as the edit menu item, started by a double-click on the grid.
        /// </summary>
        private void AssignmentsDatagrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selected = AssignmentsDatagrid.SelectedItem as Assignment;
            if (selected != null)
            {
                var addEditWindow = new AddEditAssignment(Path.Combine(databaseFolder, "Parameters.sqlite3"), selected);
                if (addEditWindow.ShowDialog() == true)
                {
                    CheckIfTableExists(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                    LoadAssignments(Path.Combine(databaseFolder, "Parameters.sqlite3"));
                }
            }
        }
    }
}
