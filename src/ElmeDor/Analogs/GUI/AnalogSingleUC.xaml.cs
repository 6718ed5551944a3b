/*
 * User control showing one candidate manufacturer and model that the user can pick as a
 * replacement. The constructor used fixes one of two modes. With a kit device, selecting the
 * candidate rewrites that device's row in the KitsDevices table of Parameters.sqlite3; with an
 * Excel item, it stores the choice in the saved settings. Both modes then close the window that
 * hosts the control by walking up its parent chain.
 */
using ElmeDor.Classes;
using ElmeDor.Properties;
using ElmeDor.SQLite;
using ElmeDor.VM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.Analogs.GUI
{
    using Settings = ElmeDor.Properties.Settings;
    /// <summary>
    /// Логика взаимодействия для AnalogSingleUC.xaml
    /// </summary>
    public partial class AnalogSingleUC : UserControl
    {
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        /// <summary>
        /// The kit device to replace; used only when _kitDevice is true.
        /// </summary>
        private KitDevice _kd;
        private ExcelItem _ei;
        private string _addressOfBases = "";
        /// <summary>
        /// Selects the mode for SelectBTN_Click. The kit-device constructor sets it only after a
        /// databases folder is known, so a cancelled folder dialog leaves it false.
        /// </summary>
        private bool _kitDevice = false;
        private string _manufacturer = "";
        private string _model = "";
        public AnalogSingleUC(string manufacturer, string model, KitDevice kd)
        {
            InitializeComponent();
            Manufacturer.Text = manufacturer;
            Model.Text = model;
            _kd = kd;
            // Same unset-path rule as the other analog views: an empty path, the literal C:\\
            // value, or a missing folder makes the user pick a folder, which is saved.
            string path = Settings.Default.PathToDatabases;
            if (path == "" || path == @"C:\\" || !System.IO.Directory.Exists(path))
            {
                WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser bfb = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Settings.Default.Save();
                    path = bfb.SelectedPath;
                }
                else
                    return;
            }
            _kitDevice = true;
            _addressOfBases = path;
        }

        public AnalogSingleUC(string manufacturer, string model, ExcelItem ei)
        {
            InitializeComponent();
            Manufacturer.Text = manufacturer;
            Model.Text = model;
            _ei = ei;
            string path = Settings.Default.PathToDatabases;
            if (path == "" || path == @"C:\\" || !System.IO.Directory.Exists(path))
            {
                WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser bfb = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Settings.Default.Save();
                    path = bfb.SelectedPath;
                }
                else
                    return;
                _kitDevice = false;
            }
            _addressOfBases = path;
        }

        private static string Escape(string value)
        {
            return value?.Replace("'", "''");
        }

        private void SelectBTN_Click(object sender, RoutedEventArgs e)
        {
            if (_kitDevice)
            {
                MessageBoxResult result = MessageBox.Show($"Do you want to replace {_kd.Manufacturer} {_kd.Model} with {Manufacturer.Text} {Model.Text}", "Information", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // Only manufacturer and model change; the quantity is written back as it was
                    // and the row is found by the device's id.
                    SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", string.Format("UPDATE KitsDevices SET manufacturer = '{0}', model = '{1}',quantity = '{2}' WHERE id = '{3}'",
                            new object[4]
                                {
                             Escape(Manufacturer.Text),
                                           Escape(Model.Text),
                                           _kd.Quantity,
                                           _kd.ID
                                }));
                    // The control must sit in a Canvas inside a ScrollViewer inside a StackPanel
                    // inside a Grid that is a window's content. Any other nesting makes a cast
                    // yield null and the next step throw.
                    var canvas = this.Parent as Canvas;
                    var scrollViewer = canvas.Parent as ScrollViewer;
                    var stackPanel = scrollViewer.Parent as StackPanel;
                    var grid = stackPanel.Parent as Grid;
                    var win = grid.Parent as Window;
                    win.Close();
                }
            }
            else
            {
                // The chosen pair is saved to settings rather than to a database, and persisted
                // before the window closes.
                Settings.Default.AnalogDeviceManufacturer = Manufacturer.Text;
                Settings.Default.AnalogDeviceModel = Model.Text;
                Settings.Default.Save();
                var canvas = this.Parent as Canvas;
                var scrollViewer = canvas.Parent as ScrollViewer;
                var stackPanel = scrollViewer.Parent as StackPanel;
                var grid = stackPanel.Parent as Grid;
                var win = grid.Parent as Window;
                win.Close();
            }
        }
    }
}
