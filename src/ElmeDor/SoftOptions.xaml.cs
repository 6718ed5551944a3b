/*
 * Lists the soft options stored in the Options table for one manufacturer and model, and lets the
 * user add, delete, copy and open parameters for them. The database file is <Database>.xml in the
 * bases folder, and Database also serves as the Manufacturer column value. Adding or removing an
 * option updates the device's Options flag in the given table and in Full_Table. Each change ends
 * by refilling the list, which also updates the flag that ReturnIfOptionsExist reports.
 */
using ElmeDor.GUI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SQLite;


namespace ElmeDor
{
    /// <summary>
    /// Interaction logic for SoftOptions.xaml
    /// </summary>
    public partial class SoftOptions : Window
    {
        /// <summary>
        /// Static fields are shared by every SoftOptions window; each constructor overwrites them.
        /// </summary>
        private static string _optName;
        private static string _optDescr;
        /// <summary>
        /// Set by FillSoftOptLB on every refill, so it follows the most recent add or delete.
        /// </summary>
        private static bool _optionsExist;
        private static string _database;
        private static string _table;
        private static string _device;
        private static string _address;

        public SoftOptions(string Database, string Table, string Device, String _addressOfBases)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            // The fill uses the arguments directly, so it does not depend on the fields assigned
            // after it.
            FillSoftOptLB(Database, Device, Listbox_SoftOptions, _addressOfBases);
            _database = Database;
            _table = Table;
            _device = Device;
            _address = _addressOfBases;
        }

        /// <summary>
        /// This fires with a null selection when ItemsSource is replaced. The exception is
        /// swallowed and the description is cleared.
        /// </summary>
        private void Listbox_SoftOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var SelectedItem = (System.Data.DataRowView)Listbox_SoftOptions.SelectedItem;
                var OptName = SelectedItem[0].ToString();

                // Column 0 is OptName, the only selected column; a missing row or a NULL Comment
                // shows as empty text.
                TextBlock_Description.Text = QueryValue(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), "SELECT Comment FROM Options WHERE OptName = @p0 AND Manufacturer = @p1 AND Model = @p2", OptName, _database, _device);
            }
            catch (Exception)
            {
                TextBlock_Description.Text = "";
            }
        }
        /// <summary>
        /// The flag tells whether the device had options when the list was last filled.
        /// </summary>
        public bool ReturnIfOptionsExist()
        {
            return _optionsExist;
        }

        private void Add_SoftOption_BTN_Click(object sender, RoutedEventArgs e)
        {
            List<string> names = new List<string>();
            foreach (System.Data.DataRowView item in Listbox_SoftOptions.Items)
            {
                names.Add(item[0].ToString());
            }

            // AddSoftOption receives the names already listed for this device; if it reports no
            // result, nothing is written.
            AddSoftOption addSoft = new AddSoftOption(names);
            addSoft.ShowDialog();

            if (!addSoft.ReturnResult())
                return;

            _optName = addSoft.ReturnOptName();
            _optDescr = addSoft.ReturnOptDescr();

            // New options start with Counter_Options set to No. The device flag is then set to Yes
            // in the given table and in Full_Table, only on rows where User is Yes, even if it was
            // already Yes.
            ExecuteQuery(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), "INSERT INTO 'Options' (Manufacturer, Model, OptName, Comment, Counter_Options) VALUES (@p0,@p1,@p2,@p3,@p4)", _database, _device, _optName, _optDescr, "No");
            // _table is quoted with each ' doubled because a table name cannot be a parameter; for
            // example Pump's becomes 'Pump''s'.
            ExecuteQuery(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), String.Format("UPDATE '{0}' SET Options = @p0 WHERE Manufacturer = @p1 AND Model = @p2 AND User = 'Yes'", _table.Replace("'", "''")), "Yes", _database, _device);
            ExecuteQuery(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), "UPDATE 'Full_Table' SET Options = @p0 WHERE Manufacturer = @p1 AND Model = @p2 AND User = 'Yes'", "Yes", _database, _device);

            FillSoftOptLB(_database, _device, Listbox_SoftOptions, _address);
            TextBlock_Description.Text = "";
        }

        private void Delete_SoftOption_BTN_Click(object sender, RoutedEventArgs e)
        {
            // Requires a selected row; with none there is nothing to delete.
            if (Listbox_SoftOptions.SelectedItem == null) return;
            MessageBoxResult result = MessageBox.Show("Do you really want to delete Soft Option?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.No)
                return;

            var SelectedItem = (System.Data.DataRowView)Listbox_SoftOptions.SelectedItem;
            var OptName = SelectedItem[0].ToString();

            ExecuteQuery(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), "DELETE FROM Options WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _database, _device, OptName);

            // COUNT(*) always returns one row; 0 here means the deleted option was the device's
            // last, so its Options flag is set back to No in both tables.
            string OptExist = QueryValue(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), "SELECT COUNT(*) FROM 'Options' WHERE Manufacturer = @p0 AND Model = @p1", _database, _device);
            if (Convert.ToInt32(OptExist) == 0)
            {
                ExecuteQuery(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), String.Format("UPDATE '{0}' SET Options = @p0 WHERE Manufacturer = @p1 AND Model = @p2 AND User = 'Yes'", _table.Replace("'", "''")), "No", _database, _device);
                ExecuteQuery(("Data Source=" + _address + "\\" + _database + ".xml;Version=3"), "UPDATE 'Full_Table' SET Options = @p0 WHERE Manufacturer = @p1 AND Model = @p2 AND User = 'Yes'", "No", _database, _device);
            }

            FillSoftOptLB(_database, _device, Listbox_SoftOptions, _address);
            TextBlock_Description.Text = "";
        }
        /// <summary>
        /// Binds the sorted OptName rows to LB and records whether any exist; with no rows LB shows
        /// an empty view and _optionsExist becomes false. Database names both the file and the
        /// Manufacturer filter.
        /// </summary>
        private void FillSoftOptLB(string Database, string Device, System.Windows.Controls.ListBox LB, String _addressOfBases)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml" + ";Version=3"))
            {
                connection.Open();

                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("select OptName from Options where Manufacturer = @manufacturer AND Model = @model ORDER BY OptName", connection))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@manufacturer", Database);
                    adapter.SelectCommand.Parameters.AddWithValue("@model", Device);
                    DataSet set = new DataSet();
                    adapter.Fill(set);
                    LB.DisplayMemberPath = "OptName";

                    LB.ItemsSource = set.Tables[0].DefaultView;
                    _optionsExist = set.Tables[0].Rows.Count > 0;
                }
                connection.Close();
            }
        }

        private static void ExecuteQuery(string connectionString, string query, params object[] values)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when there is no
        /// row or the value is NULL.
        /// </summary>
        private static string QueryValue(string connectionString, string query, params object[] values)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    object result = command.ExecuteScalar();
                    return (result == null || result == DBNull.Value) ? "" : result.ToString();
                }
            }
        }

        private void Parameters_BTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection the cast yields null and indexing it throws; the catch shows
                // that message instead.
                var SelectedItem = (System.Data.DataRowView)Listbox_SoftOptions.SelectedItem;
                var SoftOptName = SelectedItem[0].ToString();

                ParameterValues parameterValues = new ParameterValues(_address, _database, SoftOptName);
                parameterValues.ShowDialog();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void CopyBTN_Click(object sender, RoutedEventArgs e)
        {
            // This call passes false, where ShowHardOptions passes true. Afterwards the list is
            // refilled so copied options appear, while the description text is left as it was.
            DeviceList DeviceLst = new DeviceList(false, _address, _database, _device, _table);
            DeviceLst.ShowDialog();
            FillSoftOptLB(_database, _device, Listbox_SoftOptions, _address);
        }
    }
}
