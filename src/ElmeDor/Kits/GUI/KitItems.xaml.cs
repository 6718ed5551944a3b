/*
 * Window listing the devices and additional items of one kit in two grids. They are read from the
 * KitsDevices and KitsAdditional tables of Parameters.sqlite3 in the configured databases folder.
 * Both constructors create the database file and both tables when absent, before querying. The Kit
 * constructor backs the add, edit, delete and analog-change actions. Each of these opens a dialog
 * or runs a DELETE, then re-queries by kit_id and rebinds the affected grid. The KitQuantity
 * constructor gives a view-only window: it hides the add buttons, empties the grid menus and finds
 * the kit's ID from its display name.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ElmeDor.Analogs.GUI;
using ElmeDor.Classes;

namespace ElmeDor.Kits.GUI
{
    /// <summary>
    /// Interaction logic for KitItems.xaml
    /// </summary>
    public partial class KitItems : Window
    {
        /// <summary>
        /// Kit whose ID filters every reload query; set only by the Kit constructor.
        /// </summary>
        private Kit _kit;
        private string _addressOfBases = "";
        /// <summary>
        /// Set only by the view-only constructor.
        /// </summary>
        private KitQuantity _kitQ;

        public KitItems(Kit kit)
        {
            InitializeComponent();
            // Title joins kit title and version with a hyphen.
            Title = $"{kit.KitTitle}-{kit.KitVersion}";
            _kit = kit;
            _addressOfBases = Properties.Settings.Default.PathToDatabases;
            //create a new tables in Parameters.slite3 if they don't exist
            if (!File.Exists(string.Format(_addressOfBases + "\\Parameters.sqlite3")))
            {
                SQLiteConnection.CreateFile(_addressOfBases + "\\Parameters.sqlite3");
            }

            // Every column but id is text, so kit_id and quantity are stored and compared as
            // strings, and the queries quote the kit ID.
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                "CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), manufacturer VARCHAR(250), model VARCHAR(250), quantity VARCHAR(250))");
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                "CREATE TABLE IF NOT EXISTS KitsAdditional ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), description VARCHAR(250), quantity VARCHAR(250))");
            // Rows are matched on kit_id as text, the same form in which CreateKitDevice inserts
            // it.
            var devices = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", kit.ID));
            var additional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", kit.ID));
            DevicesDataGrid.ItemsSource = devices;
            AdditionalDataGrid.ItemsSource = additional;
        }

        public KitItems(KitQuantity kit)
        {
            InitializeComponent();
            Title = $"{kit.Kit}";
            _kitQ = kit;
            // Hidden rather than collapsed, so the buttons keep their layout space.
            AddKitDevice.Visibility = Visibility.Hidden;
            AddKitAdditional.Visibility = Visibility.Hidden;

            // One empty ContextMenu is shared by both grids and replaces any menu they had, so
            // right-clicking offers no actions.
            var menu = new ContextMenu();
            DevicesDataGrid.ContextMenu = menu;
            AdditionalDataGrid.ContextMenu = menu;
            _addressOfBases = Properties.Settings.Default.PathToDatabases;
            //create a new tables in Parameters.slite3 if they don't exist
            if (!File.Exists(string.Format(_addressOfBases + "\\Parameters.sqlite3")))
            {
                SQLiteConnection.CreateFile(_addressOfBases + "\\Parameters.sqlite3");
            }

            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                "CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), manufacturer VARCHAR(250), model VARCHAR(250), quantity VARCHAR(250))");
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                "CREATE TABLE IF NOT EXISTS KitsAdditional ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), description VARCHAR(250), quantity VARCHAR(250))");
            // Title and version are joined with a space and compared with the KitQuantity's Kit
            // string: title "Base" and version "2" match "Base 2". The id found then filters both
            // item tables.
            var id = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT id FROM Kits WHERE(kit_title || \" \" || kit_version)= '{0}'", EscapeSql(_kitQ.Kit)));
            var devices = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", EscapeSql(id)));
            var additional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", EscapeSql(id)));
            DevicesDataGrid.ItemsSource = devices;
            AdditionalDataGrid.ItemsSource = additional;
        }

        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Keeps reopening the dialog while the user picks Submit and Add: each such close reloads
        /// the device grid and opens a new dialog for the same kit. The loop ends on Cancel, on a
        /// plain Submit, or when the dialog is closed without a result.
        /// </summary>
        private void AddKitDevice_Click(object sender, RoutedEventArgs e)
        {
            var window = new CreateKitDevice(_kit);
            while (window.ShowDialog() == true && window.GetShowAgain())
            {
                var devices = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", _kit.ID));
                DevicesDataGrid.ItemsSource = devices;
                window = new CreateKitDevice(_kit);
            }
            // Reloads once more, so that a row added by a plain Submit, which ends the loop,
            // appears in the grid.
            if (!window.GetShowAgain())
            {
                var device = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                    string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", _kit.ID));
                DevicesDataGrid.ItemsSource = device;
            }
        }

        /// <summary>
        /// Does nothing when no device row is selected, and reloads the grid only if the edit
        /// dialog returns true.
        /// </summary>
        private void EditKitDeviceClick(object sender, RoutedEventArgs e)
        {
            var kitDevice = DevicesDataGrid.SelectedItem as KitDevice;
            if (kitDevice == null) return;
            var window = new CreateKitDevice(kitDevice);
            if (window.ShowDialog() == true)
            {
                var device = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                    string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", _kit.ID));
                DevicesDataGrid.ItemsSource = device;
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes by the row's own id, then re-queries by kit_id so the
        /// grid matches the table.
        /// </summary>
        private void DeleteKitDeviceClick(object sender, RoutedEventArgs e)
        {
            var kitDevice = DevicesDataGrid.SelectedItem as KitDevice;
            if (kitDevice != null)
            {
                var result = MessageBox.Show("Do you want to delete this item?", "Information", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                        string.Format("DELETE from KitsDevices WHERE id = '{0}'", kitDevice.ID));
                    var device = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                        string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", _kit.ID));
                    DevicesDataGrid.ItemsSource = device;
                }
            }
        }

        /// <summary>
        /// Opens the additional-item dialog for the selected row and reloads that grid only when
        /// the dialog returns true.
        /// </summary>
        private void EditKitAdditionalClick(object sender, RoutedEventArgs e)
        {
            var kitAdditional = AdditionalDataGrid.SelectedItem as KitAdditional;
            var window = new CreateKitAdditional(kitAdditional);
            if (window.ShowDialog() == true)
            {
                var additional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                    string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", _kit.ID));
                AdditionalDataGrid.ItemsSource = additional;
            }
        }

        /// <summary>
        /// Confirms, deletes the selected additional item by its id, then reloads the additional
        /// grid for this kit.
        /// </summary>
        private void DeleteAdditionalClick(object sender, RoutedEventArgs e)
        {
            var kitAdditional = AdditionalDataGrid.SelectedItem as KitAdditional;
            if (kitAdditional != null)
            {
                var result = MessageBox.Show("Do you want to delete this item?", "Information", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                        string.Format("DELETE from KitsAdditional WHERE id = '{0}'", kitAdditional.ID));
                    var additional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                        string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", _kit.ID));
                    AdditionalDataGrid.ItemsSource = additional;
                }
            }
        }

        /// <summary>
        /// Same repeat-dialog pattern as AddKitDevice_Click, applied to additional items through
        /// CreateKitAdditional.
        /// </summary>
        private void AddKitAdditional_Click(object sender, RoutedEventArgs e)
        {
            var window = new CreateKitAdditional(_kit);
            while (window.ShowDialog() == true && window.GetShowAgain())
            {
                var additional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                    string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", _kit.ID));
                AdditionalDataGrid.ItemsSource = additional;
                window = new CreateKitAdditional(_kit);
            }
            if (!window.GetShowAgain())
            {
                var additional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                    string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", _kit.ID));
                AdditionalDataGrid.ItemsSource = additional;
            }
        }

        /// <summary>
        /// The device grid is reloaded whatever SelectAnalog returns, since the result of
        /// ShowDialog is not checked.
        /// </summary>
        private void ChangeAnalogDeviceClick(object sender, RoutedEventArgs e)
        {
            var kitDevice = DevicesDataGrid.SelectedItem as KitDevice;
            var window = new SelectAnalog(kitDevice);
            window.ShowDialog();
            var devices = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", _kit.ID));
            DevicesDataGrid.ItemsSource = devices;
        }
    }
}
