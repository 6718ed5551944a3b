/*
 * Lists the hard or soft options stored for one model in a manufacturer's database and copies the
 * ones the user selects onto another model. The constructor picks the Options_Hard or Options
 * table from the hard flag and fills the list with unselected entries, and the checkboxes keep the
 * ListView selection in step. On submit, each selected option is read back, its Model is switched
 * to the old model, and it is saved as a new record. If any copy worked, the matching row of the
 * given table is flagged "Yes". Failures are collected per option and reported in one message.
 */
using ElmeDor.Additional;
using ElmeDor.Classes;
using ElmeDor.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for OptionsList.xaml
    /// </summary>
    public partial class OptionsList : Window
    {
        /// <summary>
        /// Chooses the table and the SQLiteMethods calls, hard or soft, used in both the
        /// constructor and submit.
        /// </summary>
        private bool _hard = false;
        /// <summary>
        /// Folder of the manufacturer's .xml file, which is opened as a version 3 SQLite database.
        /// </summary>
        private string _address = "";
        private string _manufacturer = "";
        /// <summary>
        /// _model is the model whose options are listed. _oldModel is the model that receives the
        /// copies.
        /// </summary>
        private string _model = "";
        private string _oldModel = "";
        /// <summary>
        /// Table whose Options or Options_Hard column is set to "Yes" after a successful copy.
        /// </summary>
        private string _table = "";
        public OptionsList(bool hard,string address, string manufacturer, string model,string oldModel, string table)
        {
            InitializeComponent();
            _hard = hard;
            _address = address;
            _manufacturer = manufacturer;
            _model = model;
            _table = table;
            _oldModel = oldModel;
            if (hard)
            {
                Title = "Hard Options";
                // The model goes inside a quoted SQL literal, so Quote escapes it first.
                string query = string.Format("SELECT OptName from Options_Hard WHERE Model='{0}' ORDER BY OptName", Quote(model));

                string conn = string.Format(@"Data Source={0}\{1}.xml; Version = 3", _address, _manufacturer);
                string columnName = "OptName";
                List<string> possibleOptions = SQLiteMethods.ReturnList(conn, query, columnName);

                List<Option> options = new List<Option>();

                foreach (string item in possibleOptions)
                {
                    // Every entry starts unselected. Selection is then tracked by the ListView,
                    // not by this flag.
                    options.Add(new Option(false, item));
                }
                OptionsListView.ItemsSource = options;
            }
            else
            {
                Title = "Soft Options";
                string query = string.Format("SELECT OptName from Options WHERE Model='{0}' ORDER BY OptName", Quote(model));

                string conn = string.Format(@"Data Source={0}\{1}.xml; Version = 3", _address, _manufacturer);
                string columnName = "OptName";
                List<string> possibleOptions = SQLiteMethods.ReturnList(conn, query, columnName);

                List<Option> options = new List<Option>();

                foreach (string item in possibleOptions)
                {
                    options.Add(new Option(false, item));
                }
                OptionsListView.ItemsSource = options;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, so a'b
        /// becomes a''b. A null value stays null.
        /// </summary>
        private static string Quote(string value)
        {
            return value?.Replace("'", "''");
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            List<string> selectedOptions = new List<string>();
            // The ListView selection, which CheckBox_Click keeps in step with the checkboxes,
            // decides which options are copied.
            foreach (Option item in OptionsListView.SelectedItems)
            {
                selectedOptions.Add(item.OptName);
            }

            string conn = string.Format(@"Data Source={0}\{1}.xml; Version = 3", _address, _manufacturer);
            List<string> errors = new List<string>();
            foreach (string item in selectedOptions)
            {
                try
                {
                    if (_hard)
                    {
                        // The option is read from the same database and saved again with Model
                        // replaced by _oldModel.
                        HardOption option = SQLiteMethods.GetHardOption(_manufacturer, item, conn,true);
                        option.Model = _oldModel;
                        SQLiteMethods.CreateHardOption(conn, option);
                    }
                    else
                    {
                        SoftOption option = SQLiteMethods.GetSoftOption(_manufacturer, item, conn);
                        option.Model = _oldModel;
                        SQLiteMethods.CreateSoftOption(conn, option);
                    }
                }
                catch (Exception)
                {
                    // An exception skips only this option, and its name is kept for the final
                    // message.
                    errors.Add(item);
                }
            }
            // The flag update runs only when at least one selected option was copied. Three
            // selected with one failing updates, three of three failing does not, and with nothing
            // selected both counts are 0, so it is skipped.
            if (errors.Count >= 0 && errors.Count!=selectedOptions.Count)
            {
                //обновляем бд
                if (_hard)
                {
                    // Rows are picked by manufacturer, old model and User = 'Yes'. The table,
                    // manufacturer and model go through Quote first.
                    SoftDatabase.RunQuery($"Data Source={_address}\\{_manufacturer}.xml;Version=3",
                        string.Format("UPDATE '{0}' SET Options_Hard = '{1}' WHERE Manufacturer = '{2}' AND Model = '{3}' AND User = 'Yes'",Quote(_table),"Yes",Quote(_manufacturer),Quote(_oldModel)));
                }
                else
                {
                    SoftDatabase.RunQuery($"Data Source={_address}\\{_manufacturer}.xml;Version=3",
                        string.Format("UPDATE '{0}' SET Options = '{1}' WHERE Manufacturer = '{2}' AND Model = '{3}' AND User = 'Yes'", Quote(_table), "Yes", Quote(_manufacturer), Quote(_oldModel)));
                }
            }

            // Failures are listed even when some options were copied.
            if (errors.Count > 0)
            {
                MessageBox.Show($"There were some issues with these options: {String.Join(", ", errors)}");
            }
            else
            {
                MessageBox.Show("Done.");
            }
            Close();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Checking adds the row's option to SelectedItems and unchecking removes it. The
            // Contains tests stop the same option being added twice or a missing one being
            // removed.
            CheckBox cb = sender as CheckBox;
            Option option = cb.DataContext as Option;
            // Select/Deselect the row based on the checkbox
            if (cb.IsChecked == true && !OptionsListView.SelectedItems.Contains(option))
            {
                OptionsListView.SelectedItems.Add(option);
            }
            else if (cb.IsChecked == false && OptionsListView.SelectedItems.Contains(option))
            {
                OptionsListView.SelectedItems.Remove(option);
            }
        }
    }
    /// <summary>
    /// One row of the options list: an option name and a Selected flag.
    /// </summary>
    public class Option
    {
        public bool Selected { get; set; }
        public string OptName { get; set; }
        public Option(bool selected, string optName)
        {
            Selected = selected;
            OptName = optName;
        }
    }
}
