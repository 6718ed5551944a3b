/*
 * Dialog that inserts a device row for a kit, or updates an existing row, in the KitsDevices table
 * of Parameters.sqlite3 in the configured databases folder. The manufacturer list comes from the
 * file names in that folder. The model list is read from the selected manufacturer's file, which
 * is opened as an SQLite database. The Kit constructor inserts rows carrying that kit's ID, and
 * the KitDevice constructor updates that row by its ID. The caller reads DialogResult and, after
 * Submit and Add, GetShowAgain to decide whether to open a fresh dialog.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotNetKit.Windows.Controls;
using ElmeDor.Classes;
using ElmeDor.SQLite;

namespace ElmeDor.Kits.GUI
{
    /// <summary>
    /// Interaction logic for CreateKitDevice.xaml
    /// </summary>
    public partial class CreateKitDevice : Window
    {
        /// <summary>
        /// Row being edited; set only by the edit constructor, and its ID is the UPDATE key.
        /// </summary>
        private KitDevice _kd;
        /// <summary>
        /// Kit whose ID is written to kit_id on insert; left unassigned in edit mode, where no
        /// insert runs.
        /// </summary>
        private Kit _kit;
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        /// <summary>
        /// Chooses UPDATE over INSERT in SubmitBTN_Click.
        /// </summary>
        private bool _edit = false;
        private string _addressOfBases = "";
        /// <summary>
        /// Set only by SubmitAndAddBTN_Click after a successful insert and read through
        /// GetShowAgain.
        /// </summary>
        private bool _showAgain = false;

        public CreateKitDevice(Kit kit)
        {
            InitializeComponent();
            _addressOfBases = Properties.Settings.Default.PathToDatabases;
            _edit = false;
            _kit = kit;
            var manufacturers = GetFilesFromFolder(_addressOfBases);
            // Extensions are stripped for display, and GetModelsFromDatabase appends ".xml" to the
            // selected name to open the file again.
            ManufacturerCombobox.ItemsSource = manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            GetModelsFromDatabase(ManufacturerCombobox, ModelCombobox);
            QuantityTextBox.Text = "1";
        }

        private void ModelCombobox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        public CreateKitDevice(KitDevice kd)
        {
            InitializeComponent();
            _kd = kd;
            _addressOfBases = Properties.Settings.Default.PathToDatabases;
            _edit = true;
            var manufacturers = GetFilesFromFolder(_addressOfBases);
            ManufacturerCombobox.ItemsSource = manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            GetModelsFromDatabase(ManufacturerCombobox, ModelCombobox);
            // WPF ignores a SelectedItem that is not among the items, so the model is preselected
            // only if kd.Model appears in the model list loaded for the selected manufacturer.
            ManufacturerCombobox.SelectedItem = kd.Manufacturer;
            ModelCombobox.SelectedItem = kd.Model;
            // Quantity is kept and shown as text, matching the VARCHAR column.
            QuantityTextBox.Text = kd.Quantity;
            // Edit mode has no kit to add another device to.
            SubmitAndAddBTN.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Any failure, such as no selected manufacturer or a missing or unreadable file, is
        /// caught. The model box is then bound to an emptied list, so the dialog still opens.
        /// </summary>
        private void GetModelsFromDatabase(ComboBox manufacturers, AutoCompleteComboBox models)
        {
            try
            {
                var query = "SELECT Model from Full_Table";
                // For a selection "X", this opens "X.xml" in the databases folder as an SQLite
                // version 3 database, despite its extension.
                var conn = "Data Source=" + _addressOfBases + "\\" + manufacturers.SelectedItem.ToString() + ".xml;Version=3";
                var column = "Model";
                _models = SQLiteMethods.ReturnList(conn, query, column);
                models.ItemsSource = _models;
            }
            catch (Exception)
            {
                _models.Clear();
                models.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Returns bare file names rather than paths, sorted, and skips any name starting with a
        /// dot. Directory.GetFiles throws if the folder does not exist, and nothing here catches
        /// it.
        /// </summary>
        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> list = new List<string>();
            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                if (Path.GetFileName(file).StartsWith(".")) { continue; }
                list.Add(Path.GetFileName(file));
            }
            list = list.OrderBy(x => x).ToList();
            return list;
        }

        public bool GetShowAgain()
        {
            return _showAgain;
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside its quoted SQL literal: it's
        /// becomes it''s.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// If the write throws, for example because no model is selected and
        /// SelectedItem.ToString() fails, a message is shown. The method then returns without
        /// setting DialogResult, so the dialog stays open for correction.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!_edit)
            {
                try
                {
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                        string.Format("INSERT INTO KitsDevices(manufacturer,model,quantity,kit_id) VALUES('{0}','{1}','{2}','{3}');", EscapeSql(ManufacturerCombobox.SelectedItem.ToString()),
                            EscapeSql(ModelCombobox.SelectedItem.ToString()), EscapeSql(QuantityTextBox.Text), _kit.ID));
                }
                catch (Exception)
                {
                    MessageBox.Show("Please, insert correct values!");
                    return;
                }
                this.DialogResult = true;
                Close();
            }
            else
            {
                try
                {
                    // kit_id is not part of the SET list, so an edited device stays in its kit.
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                        string.Format("UPDATE KitsDevices SET manufacturer = '{0}', model = '{1}',quantity = '{2}' WHERE id = '{3}'",
                            EscapeSql(ManufacturerCombobox.SelectedItem.ToString()),
                            EscapeSql(ModelCombobox.SelectedItem.ToString()), EscapeSql(QuantityTextBox.Text), _kd.ID));
                }
                catch (Exception)
                {
                    MessageBox.Show("Please, insert correct values!");
                    return;
                }
                this.DialogResult = true;
                Close();
            }
        }

        private void ManufacturerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetModelsFromDatabase(ManufacturerCombobox, ModelCombobox);
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// Rejects any typed character that is neither a digit nor a control character: typing "a"
        /// is marked handled and never reaches the box.
        /// </summary>
        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text[0]) && !char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the same insert as SubmitBTN_Click but also raises _showAgain, so the caller opens
        /// a new dialog for the next device.
        /// </summary>
        private void SubmitAndAddBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3",
                    string.Format("INSERT INTO KitsDevices(manufacturer,model,quantity,kit_id) VALUES('{0}','{1}','{2}','{3}');", EscapeSql(ManufacturerCombobox.SelectedItem.ToString()),
                        EscapeSql(ModelCombobox.SelectedItem.ToString()), EscapeSql(QuantityTextBox.Text), _kit.ID));
            }
            catch (Exception)
            {
                MessageBox.Show("Please, insert correct values!");
                return;
            }
            _showAgain = true;
            this.DialogResult = true;
            Close();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void ModelCombobox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }
    }
}
