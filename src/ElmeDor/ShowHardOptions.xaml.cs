/*
 * Shows the hard options stored for one manufacturer and model, and lets the user add, edit,
 * delete, copy and open parameters for them. Each manufacturer's data sits in a SQLite file named
 * <manufacturer>.xml in the bases folder, and the manufacturer string is used both as that file
 * name and as the Manufacturer column value. FillHardOptLB loads the option names into the list.
 * Selecting one reads its comment and block fields one query at a time through QueryValue and
 * draws the block on the canvas. Every action that changes data ends by refilling the list, which
 * clears the selection.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZenvaVan;
using ElmeDor.GUI;

namespace ElmeDor
{
    /// <summary>
    /// Interaction logic for ShowHardOptions.xaml
    /// </summary>
    public partial class ShowHardOptions : Window
    {
        /// <summary>
        /// These fields are static, so every instance of the window shares them and they hold the
        /// values of the most recently constructed one.
        /// </summary>
        private static string _manufacturer;
        private static string _model;
        private static string _table;
        private static string _address;
        private static string _optName;
        /// <summary>
        /// Values of the INs and OUTs columns for the last drawn option.
        /// </summary>
        private static string INs;
        private static string OUTs;
        public ShowHardOptions(string Manufacturer, string Device, string TableName, string AddressOfBases)
        {
            InitializeComponent();
            _manufacturer = Manufacturer;
            _model = Device;
            _table = TableName;
            _address = AddressOfBases;
            FillHardOptLB(_manufacturer, _model, HO_ListBox, _address);
        }
        private void HO_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // This also fires when FillHardOptLB replaces ItemsSource and the selection
                // becomes null; the handler then ends without drawing. Any other failure is shown.
                if (HO_ListBox.SelectedItem == null) return;
                var SelectedItem = (System.Data.DataRowView)HO_ListBox.SelectedItem;
                // Column 0 is OptName, the only column FillHardOptLB selects.
                var HOName = SelectedItem[0].ToString();

                // QueryValue gives an empty string when no row matches or Comment is NULL, so the
                // description is then blank.
                TextBlock_Description.Text = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT Comment FROM Options_Hard WHERE OptName = @p0 AND Manufacturer = @p1 AND Model = @p2", HOName, _manufacturer, _model);

                if (HO_ListBox.Items.Count != 0)
                {
                    // With no SelectedValuePath set, SelectedValue returns the same row as
                    // SelectedItem, so _optName equals HOName.
                    SelectedItem = (System.Data.DataRowView)HO_ListBox.SelectedValue;
                    _optName = SelectedItem[0].ToString();

                    INs = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT INs FROM Options_Hard WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _manufacturer, _model, _optName);
                    OUTs = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT OUTs FROM Options_Hard WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _manufacturer, _model, _optName);

                    // Each field is read with its own query and connection; any missing value
                    // reaches CanvasDraw as an empty string.
                    string HardManufacturer = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT Manuf FROM Options_Hard WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _manufacturer, _model, _optName);
                    string HardModel = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT Mod FROM Options_Hard WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _manufacturer, _model, _optName);
                    string HardPower = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT Power FROM Options_Hard WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _manufacturer, _model, _optName);

                    // The constructor draws the block; the instance is not kept.
                    new CanvasDraw(INs, OUTs, this.Block_Canvas, _optName, HardManufacturer, HardModel, HardPower);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens HardOptions modally for a new option; once it closes, the canvas is cleared and
        /// the list refilled so the new row appears in sorted order.
        /// </summary>
        private void CreateHO_BTN_Click(object sender, RoutedEventArgs e)
        {
            HardOptions HO = new HardOptions(_manufacturer, _model, _table, _address);

            HO.ShowDialog();

            this.Block_Canvas.Children.Clear();
            FillHardOptLB(_manufacturer, _model, HO_ListBox, _address);
        }
        private void EditHO_BTN_Click(object sender, RoutedEventArgs e)
        {
            // Requires a selected row; with none there is nothing to edit.
            if (HO_ListBox.SelectedItem == null) return;
            var SelectedItem = (System.Data.DataRowView)HO_ListBox.SelectedItem;
            var HOName = SelectedItem[0].ToString();

            // The five-argument call passes the selected option name; otherwise the flow matches
            // CreateHO_BTN_Click.
            HardOptions HO = new HardOptions(_manufacturer, _model, _table, _address, HOName);

            HO.ShowDialog();

            this.Block_Canvas.Children.Clear();
            FillHardOptLB(_manufacturer, _model, HO_ListBox, _address);
        }
        /// <summary>
        /// Binds the sorted OptName rows for one manufacturer and model to LB. Database is both the
        /// file name and the Manufacturer filter, and an empty result binds an empty view.
        /// </summary>
        private void FillHardOptLB(string Database, string Device, System.Windows.Controls.ListBox LB, String _addressOfBases)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml" + ";Version=3"))
            {
                connection.Open();

                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("select OptName from Options_Hard where Manufacturer = @manufacturer AND Model = @model ORDER BY OptName", connection))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@manufacturer", Database);
                    adapter.SelectCommand.Parameters.AddWithValue("@model", Device);
                    DataSet set = new DataSet();
                    adapter.Fill(set);
                    LB.DisplayMemberPath = "OptName";

                    LB.ItemsSource = set.Tables[0].DefaultView;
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
        /// Uses the same binding as ExecuteQuery but returns the first column of the first row as
        /// text. No row or a NULL value gives an empty string, never null.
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
        private void RemoveHO_BTN_Click(object sender, RoutedEventArgs e)
        {
            if (HO_ListBox.SelectedItem == null) return;
            MessageBoxResult result = MessageBox.Show("Do you really want to delete Hard Option?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.No)
                return;

            var SelectedItem = (System.Data.DataRowView)HO_ListBox.SelectedItem;
            var OptName = SelectedItem[0].ToString();

            ExecuteQuery(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "DELETE FROM Options_Hard WHERE Manufacturer = @p0 AND Model = @p1 AND OptName = @p2", _manufacturer, _model, OptName);

            // COUNT(*) always returns one row, so OptExist is a number string and Convert.ToInt32
            // succeeds; 0 means the deleted option was the model's last hard option.
            string OptExist = QueryValue(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "SELECT COUNT(*) FROM 'Options_Hard' WHERE Manufacturer = @p0 AND Model = @p1", _manufacturer, _model);
            if (Convert.ToInt32(OptExist) == 0)
            {
                // A table name cannot be bound as a parameter, so _table is placed inside quotes
                // with each ' doubled; a table named Pump's becomes 'Pump''s'. The flag is cleared
                // in that table and in Full_Table, only on rows where User is Yes.
                ExecuteQuery(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), String.Format("UPDATE '{0}' SET Options_Hard = @p0 WHERE Manufacturer = @p1 AND Model = @p2 AND User = 'Yes'", _table.Replace("'", "''")), "No", _manufacturer, _model);
                ExecuteQuery(("Data Source=" + _address + "\\" + _manufacturer + ".xml;Version=3"), "UPDATE 'Full_Table' SET Options_Hard = @p0 WHERE Manufacturer = @p1 AND Model = @p2 AND User = 'Yes'", "No", _manufacturer, _model);
            }

            FillHardOptLB(_manufacturer, _model, HO_ListBox, _address);
            TextBlock_Description.Text = "";
            Block_Canvas.Children.Clear();
        }

        private void Parameters_BTN_Click(object sender, RoutedEventArgs e)
        {
            // Opens the parameter editor for the selected option, passing the manufacturer as the
            // database name; with no selection nothing happens.
            if (HO_ListBox.SelectedItem == null) return;
            var SelectedItem = (System.Data.DataRowView)HO_ListBox.SelectedItem;
            var HOName = SelectedItem[0].ToString();

            ParameterValues parameterValues = new ParameterValues(_address, _manufacturer, HOName);
            parameterValues.ShowDialog();
        }

        private void CopyBTN_Click(object sender, RoutedEventArgs e)
        {
            // This call passes true, where SoftOptions passes false. After the modal DeviceList
            // closes, the list is refilled and the description and canvas are cleared.
            DeviceList DeviceLst = new DeviceList(true, _address, _manufacturer, _model, _table);
            DeviceLst.ShowDialog();
            FillHardOptLB(_manufacturer, _model, HO_ListBox, _address);
            TextBlock_Description.Text = "";
            Block_Canvas.Children.Clear();
        }
    }
}
