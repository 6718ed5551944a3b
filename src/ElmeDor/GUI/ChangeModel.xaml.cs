/*
 * Dialog for picking a manufacturer, one of its models and a quantity. The manufacturer list comes
 * from the file names in a databases folder, and choosing a manufacturer loads that file's Model
 * column into the model combo box through GetModelsFromDatabase. Either submit button copies the
 * selections into fields and closes with DialogResult true, and the caller then reads them through
 * the Get methods, which keep their empty defaults if the dialog was cancelled. The two- and
 * three-argument constructors preselect a manufacturer and then a model, which works because
 * selecting the manufacturer first fills the model list.
 */
using DotNetKit.Windows.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WK.Libraries.BetterFolderBrowserNS;

namespace ElmeDor.GUI
{
    public partial class ChangeModel : Window
    {
        /// <summary>
        /// Replaced, not changed in place, on each manufacturer change, so
        /// ModelCombobox.ItemsSource is reassigned after every load.
        /// </summary>
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        private string _addressOfBases;
        private string _fullModel = "";
        private string _manufacturer = "";
        private string _model = "";
        private string _quantity = "";
        /// <summary>
        /// Set to false by SubmitBTN and to true by SubmitAndAddBTN, so it records which button
        /// closed the dialog.
        /// </summary>
        private bool _showAgain = false;

        public ChangeModel()
        {
            InitializeComponent();

            // The field is only assigned further down, once a usable folder is known.
            var addressOfBases = Properties.Settings.Default.PathToDatabases;

            // An empty setting or a folder that no longer exists opens a folder picker, and the
            // chosen folder is saved to settings so later openings skip the picker.
            if (addressOfBases == "" || addressOfBases == @"C:\\" || !Directory.Exists(addressOfBases))
            {
                var browser = new BetterFolderBrowser();

                if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ElmeDor.Properties.Settings.Default.PathToDatabases = browser.SelectedPath;
                    ElmeDor.Properties.Settings.Default.Save();

                    addressOfBases = browser.SelectedPath;
                }
                else
                {
                    // On cancel the constructor stops here, so _addressOfBases stays null and the
                    // manufacturer list stays empty, but the window is still created.
                    return;
                }
            }

            _addressOfBases = addressOfBases;
            _manufacturers = GetFilesFromFolder(_addressOfBases);
            // Items are names without extension, so file Brand.xml shows as Brand;
            // GetModelsFromDatabase appends .xml again to rebuild the path.
            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
        }

        public ChangeModel(string manufacturer, string model)
        {
            InitializeComponent();

            var addressOfBases = Properties.Settings.Default.PathToDatabases;
            if (addressOfBases == "" || addressOfBases == @"C:\\" || !Directory.Exists(addressOfBases))
            {
                var browser = new BetterFolderBrowser();

                if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ElmeDor.Properties.Settings.Default.PathToDatabases = browser.SelectedPath;
                    ElmeDor.Properties.Settings.Default.Save();

                    addressOfBases = browser.SelectedPath;
                }
                else
                {
                    return;
                }

            }
            _addressOfBases = addressOfBases;

            _manufacturers = GetFilesFromFolder(_addressOfBases);
            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            // Setting the manufacturer raises SelectionChanged, which loads that manufacturer's
            // models; only after that can the next line find the model among ModelCombobox's
            // items.
            ManufacturerCombobox.SelectedItem = manufacturer;
            ModelCombobox.SelectedItem = model;
        }

        public ChangeModel(string manufacturer, string model, string quantity)
        {
            InitializeComponent();

            // This overload never reads the saved setting; it lists the fixed shared folder, and
            // GetModelsFromDatabase queries the same one.
            _addressOfBases = "C:\\Users\\Public\\SharedLibrary";
            _manufacturers = GetFilesFromFolder(_addressOfBases);
            ManufacturerCombobox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            ManufacturerCombobox.SelectedItem = manufacturer;
            ModelCombobox.SelectedItem = model;
            QuantityTextBox.Text = quantity;
            // With the add button hidden, only SubmitBTN can close this dialog with a result, so
            // GetShowAgain stays false.
            SubmitAndAddBTN.Visibility = Visibility.Hidden;
        }

        private void ManufacturerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModelCombobox.Text = "";
            GetModelsFromDatabase();
            ModelCombobox.ItemsSource = _models;
        }

        /// <summary>
        /// Files in the folder the manufacturers were listed from are opened as SQLite databases
        /// despite the .xml extension; the manufacturer's display name maps directly to the file name.
        /// </summary>
        private void GetModelsFromDatabase()
        {
            try
            {
                var query = "SELECT Model from Full_Table";
                // For folder D:\Bases and manufacturer Brand this gives Data Source =
                // D:\Bases\Brand.xml;Version=3. A null SelectedItem throws here and ends in the
                // catch.
                var connection = $"Data Source = {_addressOfBases}\\{ManufacturerCombobox.SelectedItem.ToString()}.xml;Version=3";

                _models = SQLite.SQLiteMethods.ReturnList(connection, query, "Model");
            }
            catch (Exception)
            {
                // Any failure, such as an unreadable file or a missing table, leaves an empty
                // model list instead of the previous manufacturer's models.
                _models = new List<string>();
                ModelCombobox.ItemsSource = _models;
                return;
            }
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection, SelectedItem is null, so ToString throws and the catch shows
                // the message instead of closing the dialog.
                _manufacturer = string.IsNullOrEmpty(ManufacturerCombobox.SelectedItem.ToString()) ? "" : ManufacturerCombobox.SelectedItem.ToString();
                _model = string.IsNullOrEmpty(ModelCombobox.SelectedItem.ToString()) ? "" : ModelCombobox.SelectedItem.ToString();

                // For example, Brand and M200 give Brand M200, joined by one space.
                _fullModel = $"{_manufacturer} {_model}";
                _quantity = QuantityTextBox.Text;
                _showAgain = false;
            }
            catch (Exception)
            {
                MessageBox.Show("Please, insert correct values!");
                return;
            }

            DialogResult = true;
            Close();
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set, so ShowDialog returns false and the fields keep their
            // earlier values, empty unless a submit ran.
            Close();
        }

        public string GetFullModel()
        {
            return _fullModel;
        }

        public string GetManufacturer()
        {
            return _manufacturer ?? "";
        }

        public string GetModel()
        {
            return _model ?? "";
        }

        public string GetQuantity()
        {
            return _quantity;
        }

        public bool GetShowAgain()
        {
            return _showAgain;
        }

        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> files = new List<string>();
            // Directory.GetFiles returns full paths, but only the file names are kept, so they can
            // be shown and later joined to the folder again.
            string[] paths = Directory.GetFiles(folder);

            foreach (var file in paths)
            {
                if (Path.GetFileName(file).StartsWith("."))
                {
                    continue;
                }
                files.Add(Path.GetFileName(file));
            }

            // Names starting with a dot are dropped first, so .lock, B.xml and A.xml become A.xml,
            // B.xml.
            files = files.OrderBy(x=>x).ToList();

            return files;
        }

        private void SubmitAndAddBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _manufacturer = string.IsNullOrEmpty(ManufacturerCombobox.SelectedItem.ToString()) ? "" : ManufacturerCombobox.SelectedItem.ToString();
                _model = string.IsNullOrEmpty(ModelCombobox.SelectedItem.ToString()) ? "" : ModelCombobox.SelectedItem.ToString();

                _fullModel = $"{_manufacturer} {_model}";
                _quantity = QuantityTextBox.Text;
                // Same as SubmitBTN_Click except that _showAgain is set to true.
                _showAgain = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Please, insert correct values!");
                return;
            }

            DialogResult = true;
            Close();
        }

        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each text input is checked: a digit or control character
            // passes, while anything else, such as a letter or a minus sign, is rejected.
            if (!char.IsControl(e.Text[0]) && !char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void QuantityTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected at key level as well, so the box stays digits only.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
