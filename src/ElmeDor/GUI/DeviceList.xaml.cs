/*
 * Lists a manufacturer's models that have options, with the hard flag choosing rows marked Yes in
 * Options_Hard or in Options, and lets the user open an OptionsList for one of them. The
 * constructor queries the manufacturer's database file, keeps the full result in _devices for
 * filtering and attaches a one-item context menu wired to the hard or the soft handler. Both
 * handlers pass the same stored address, manufacturer, old model and table on to OptionsList,
 * along with the chosen row and the flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for DeviceList.xaml
    /// </summary>
    public partial class DeviceList : Window
    {
        private bool _hard = false;

        private string _address = "";
        private string _manufacturer = "";
        private string _oldModel = "";
        private string _table = "";

        /// <summary>
        /// Unfiltered model list; the search box always filters this list, never the one currently
        /// shown, so changing or clearing the text brings back matches.
        /// </summary>
        private List<string> _devices = new List<string>();

        public DeviceList(bool hard, string address, string manufacturer, string oldModel, string table)
        {
            InitializeComponent();

            _hard = hard;
            _address = address;
            _manufacturer = manufacturer;
            _oldModel = oldModel;
            _table = table;

            if (hard)
            {
                // Get all hard devices
                var query = "SELECT Model from Full_Table WHERE Options_Hard='Yes' ORDER BY Model";
                // Same file layout as the manufacturer list: address, then the manufacturer name,
                // then .xml.
                var connection = $"Data Source={_address}\\{_manufacturer}.xml; Version = 3";

                List<string> models = SQLite.SQLiteMethods.ReturnList(connection, query, "Model");

                DevicesListView.ItemsSource = models;
                _devices = models;

                ContextMenu listViewMenu = new ContextMenu();

                // The context menu is built in code, so the style resource is looked up and
                // applied by hand.
                Style defaultContextMenuStyle = (Style)FindResource("GalririoContextMenuStyle");
                listViewMenu.Style = defaultContextMenuStyle;

                MenuItem selectOption = new MenuItem();
                selectOption.Header = "Select Hard Option(s)";
                selectOption.Click += SelectHardOption_Click;

                listViewMenu.Items.Add(selectOption);
                DevicesListView.ContextMenu = listViewMenu;
            }
            else
            {
                var query = "SELECT Model from Full_Table WHERE Options='Yes' ORDER BY Model";
                var connection = $"Data Source={_address}\\{_manufacturer}.xml; Version = 3";

                List<string> models = SQLite.SQLiteMethods.ReturnList(connection, query, "Model");

                DevicesListView.ItemsSource = models;
                _devices = models;

                ContextMenu listViewMenu = new ContextMenu();

                Style defaultContextMenuStyle = (Style)FindResource("GalririoContextMenuStyle");
                listViewMenu.Style = defaultContextMenuStyle;

                MenuItem selectOption = new MenuItem();
                selectOption.Header = "Select Soft Option(s)";
                selectOption.Click += SelectSoftOption_Click;

                listViewMenu.Items.Add(selectOption);
                DevicesListView.ContextMenu = listViewMenu;

            }
        }

        private void SelectHardOption_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selected row the menu item does nothing; any other failure is shown.
                if (DevicesListView.SelectedItem == null) return;
                OptionsList optionList = new OptionsList(true, _address, _manufacturer, DevicesListView.SelectedItem.ToString(), _oldModel, _table);
                // Modal, so this list stays blocked until the options window closes.
                optionList.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void SelectSoftOption_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DevicesListView.SelectedItem == null) return;
                // Differs from the hard handler only in passing false.
                OptionsList optionList = new OptionsList(false, _address, _manufacturer, DevicesListView.SelectedItem.ToString(), _oldModel, _table);
                optionList.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SearchTextBox.Text.Length == 0)
            {
                DevicesListView.ItemsSource = _devices;
            }
            else
            {
                // Case-insensitive substring match through ToUpper on both sides, so typing ab
                // matches XAB-1. Each keystroke builds a new list from the full _devices.
                DevicesListView.ItemsSource = _devices.Where(x => x.ToUpper().Contains(SearchTextBox.Text.ToUpper())).ToList();
            }
        }
    }
}
