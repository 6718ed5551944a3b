/*
 * A window for browsing and deleting shared library files, which are SQLite databases stored with
 * an .xml extension in one public folder. On open it makes sure the folder exists, lists each
 * file's name, and fills the second list with the selected file's tables read from sqlite_master.
 * Choosing a file reloads that table list; one delete button removes a whole file from disk and
 * the list, the other drops one table with its three triggers. Database, DT and Table are static
 * and hold the last selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Data;
using System.Data.SQLite;

namespace ZenvaVan
{
    /// <summary>
    /// Interaction logic for ManageShared.xaml
    /// </summary>
    public partial class ManageShared : Window
    {
        static string Database;
        static DataRowView DT;
        static string Table;

        public ManageShared()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            CheckFolderExist(@"C:\Users\Public\SharedLibrary");
            InitializeComponent();
            this.ResizeMode = ResizeMode.CanMinimize;
            foreach (string r in System.IO.Directory.GetFiles(@"C:\\Users\\Public\\SharedLibrary", "*.xml"))
            {
                ListBox_BELDAVIO_Bases.Items.Add(System.IO.Path.GetFileNameWithoutExtension(r));
            }

            // Selects the first file when none is chosen, so the table list is filled on open; the
            // selected value is the file name string added above.
            if (ListBox_BELDAVIO_Bases.Items.Count != 0)
            {
                if (ListBox_BELDAVIO_Bases.SelectedIndex == -1) ListBox_BELDAVIO_Bases.SelectedIndex = 0;
                Database = ListBox_BELDAVIO_Bases.SelectedValue.ToString();
                FillDataComboBases(Database, ListBox_BELDAVIO_Tables);
            }

            if (ListBox_BELDAVIO_Tables.Items.Count != 0)
            {
                if (ListBox_BELDAVIO_Tables.SelectedIndex == -1) ListBox_BELDAVIO_Tables.SelectedIndex = 0;
                // Each item is a row of the DataView bound in FillDataComboBases, and column 0 is
                // the table name.
                DT = (DataRowView)ListBox_BELDAVIO_Tables.SelectedValue;
                Table = DT[0].ToString();
            }
        }

        /// <summary>
        /// Reads table names from sqlite_master, leaving out sqlite_sequence, Options, Options_Hard
        /// and Full_Table, sorted by name, and binds the list to the resulting DataView showing the
        /// 'name' column. The Database parameter hides the static field of the same name.
        /// </summary>
        private void FillDataComboBases(string Database, ListBox LB)
        {
            using (SQLiteConnection connection = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (var da = new SQLiteDataAdapter("SELECT name " +
                " FROM sqlite_master " +
                " WHERE type='table' " +
                " AND name IS NOT 'sqlite_sequence' " +
                " AND name IS NOT 'Options' " +
                " AND name IS NOT 'Options_Hard' " +
                " AND name IS NOT 'Full_Table' " +
                " ORDER BY name", connection))
                {
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    LB.DisplayMemberPath = "name";
                    LB.ItemsSource = ds.Tables[0].DefaultView;
                }
                connection.Close();
            }
        }

        private void ListBox_BELDAVIO_Bases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBox_BELDAVIO_Bases.Items.Count != 0)
            {
                // When the selection was lost, such as after a file is removed, setting index 0
                // raises this handler again for the first remaining file.
                if (ListBox_BELDAVIO_Bases.SelectedIndex == -1) ListBox_BELDAVIO_Bases.SelectedIndex = 0;
                Database = ListBox_BELDAVIO_Bases.SelectedValue.ToString();
                FillDataComboBases(Database, ListBox_BELDAVIO_Tables);
                if (ListBox_BELDAVIO_Tables.SelectedIndex == -1) ListBox_BELDAVIO_Tables.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void CheckFolderExist(string Path)
        {
            if (!System.IO.Directory.Exists(Path))
            {
                // Try to create the directory.
                System.IO.Directory.CreateDirectory(Path);
            }
        }

        private void BTN_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected file; with none there is nothing to delete.
            if (ListBox_BELDAVIO_Bases.SelectedItem == null) return;
            string Database = ListBox_BELDAVIO_Bases.SelectedItem.ToString();
            // The file is deleted from disk before its name leaves the list; removing the selected
            // name clears the selection, which raises SelectionChanged.
            System.IO.File.Delete(@"C:\Users\Public\SharedLibrary\" + Database + ".xml");
            ListBox_BELDAVIO_Bases.Items.Remove(Database);
            ListBox_BELDAVIO_Bases.Items.Refresh();
            System.Windows.MessageBox.Show(Database + " was removed successfullly");
            if (ListBox_BELDAVIO_Bases.Items.Count == 0)
            {
                ListBox_BELDAVIO_Tables.ItemsSource = null;
                ListBox_BELDAVIO_Bases.ItemsSource = null;
            }
            ListBox_BELDAVIO_Bases.Items.Refresh();
            ListBox_BELDAVIO_Tables.Items.Refresh();
        }

        private void BTN_Delete_Tables_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selection in both lists, since each SelectedItem or SelectedValue is
            // dereferenced; with either missing there is nothing to delete.
            if (ListBox_BELDAVIO_Bases.SelectedItem == null || ListBox_BELDAVIO_Tables.SelectedValue == null) return;
            string Database = ListBox_BELDAVIO_Bases.SelectedItem.ToString();
            DT = (DataRowView)ListBox_BELDAVIO_Tables.SelectedValue;
            string Table = DT[0].ToString();
            DropTable(Database, Table);
            System.Windows.MessageBox.Show(Table + " was removed successfullly");
            // Reloads the table list from the file so the dropped table no longer appears.
            FillDataComboBases(Database, ListBox_BELDAVIO_Tables);
            ListBox_BELDAVIO_Tables.Items.Refresh();
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any embedded quote, the SQLite rule for quoted
        /// identifiers, so a"b becomes "a""b" and names with spaces stay one identifier; null
        /// becomes an empty quoted name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? "").Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Empties the table while its triggers still exist, so any delete trigger on it runs for
        /// those rows, then drops its three triggers, whose names are built from the table name.
        /// </summary>
        private void DropTable(string BaseName, string TableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + BaseName + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    try
                    {
                        command.CommandText = "DELETE FROM " + QuoteIdentifier(TableName);
                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();

                        command.CommandText = "DROP TRIGGER " + QuoteIdentifier("Delete_From_Full_Because_" + TableName);
                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();

                        command.CommandText = "DROP TRIGGER " + QuoteIdentifier("Insert_to_Full_from_" + TableName);
                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();

                        command.CommandText = "DROP TRIGGER " + QuoteIdentifier("Update_Full_Because_" + TableName);
                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();

                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        // Runs even when an earlier step failed, such as a trigger that does not
                        // exist, which skips the remaining trigger drops; an error here reaches
                        // the caller.
                        command.CommandText = "DROP TABLE " + QuoteIdentifier(TableName);
                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();
                    }
                }
                connection.Close();
            }
        }
    }
}
