/*
 * Dialog window that adds a new analog pair, or edits an existing one, in the Analogs table of
 * Parameters.sqlite3 in the databases folder. Each constructor takes that folder from saved
 * settings. When it is unset, the user picks one and it is saved, and then both manufacturer combo
 * boxes are filled from the folder's file names. Choosing a manufacturer loads that manufacturer's
 * models from its own database file into the paired model combo box. On submit the chosen pair is
 * compared, in both orders, with every stored pair. Only when none matches is it inserted or, in
 * edit mode, written over the original row, and the window then closes with DialogResult true.
 */
using ElmeDor.Classes;
using ElmeDor.Properties;
using ElmeDor.SQLite;
using DotNetKit.Windows.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.Analogs.GUI
{
    using Settings = ElmeDor.Properties.Settings;
    /// <summary>
    /// Логика взаимодействия для AddAnalog.xaml
    /// </summary>
    public partial class AddAnalog : Window
    {
        /// <summary>
        /// The pair being edited; only the edit constructor sets it, and the UPDATE's WHERE clause
        /// uses it to find the original row.
        /// </summary>
        private Analog _analog;
        /// <summary>
        /// Model list last loaded by GetModelsFromDatabase, for whichever side was loaded last;
        /// each load replaces it rather than clearing it.
        /// </summary>
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        /// <summary>
        /// True when the window edits an existing pair; SubmitBTN_Click then runs an UPDATE instead
        /// of an INSERT.
        /// </summary>
        private bool _edit = false;
        /// <summary>
        /// Databases folder; both Parameters.sqlite3 and the per-manufacturer files are opened from
        /// here. It stays empty if the folder dialog is cancelled.
        /// </summary>
        private string _addressOfBases = "";
        public AddAnalog()
        {
            InitializeComponent();
            string path = Settings.Default.PathToDatabases;
            // An empty path, the literal C:\\ value, or a folder that no longer exists counts as
            // unset, so the user is asked to choose one and the choice is saved for later runs. On
            // cancel the constructor returns with both combo boxes empty.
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
            _addressOfBases = path;
            _edit = false;
            var files = GetFilesFromFolder(_addressOfBases);
            // File names lose their extension, so a folder holding Alpha.xml and Beta.xml offers
            // Alpha and Beta; the same names later get .xml appended to open the file. Each combo
            // box gets its own list.
            Manufacturer1Combobox.ItemsSource = files.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            Manufacturer2Combobox.ItemsSource = files.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
        }
        public AddAnalog(Analog analog)
        {
            InitializeComponent();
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
            _addressOfBases = path;
            _edit = true;
            _analog = analog;
            var files = GetFilesFromFolder(_addressOfBases);
            Manufacturer1Combobox.ItemsSource = files.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            Manufacturer2Combobox.ItemsSource = files.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            // Each model is selected only after its manufacturer's models are loaded, because a
            // selected item that is not among the combo box's items is not kept.
            Manufacturer1Combobox.SelectedItem = analog.Manufacturer1;
            GetModelsFromDatabase(Manufacturer1Combobox, Model1Combobox);
            Model1Combobox.SelectedItem = analog.Model1;
            Manufacturer2Combobox.SelectedItem = analog.Manufacturer2;
            GetModelsFromDatabase(Manufacturer2Combobox, Model2Combobox);
            Model2Combobox.SelectedItem = analog.Model2; 
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. A'B becomes
        /// A''B; null passes through as null.
        /// </summary>
        private static string Escape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Loads the models of the manufacturer selected in the first combo box into the second
        /// one. It reads the Model column of Full_Table from the file named after that manufacturer
        /// plus .xml, opened as an SQLite version 3 database.
        /// </summary>
        private void GetModelsFromDatabase(ComboBox manufacturers, ComboBox models)
        {
            // Any failure, including no manufacturer selected or a missing or unreadable file,
            // leaves the model box with an empty list.
            try
            {
                string query = "SELECT Model from Full_Table";
                string cs = $@"Data Source={_addressOfBases}\{manufacturers.SelectedItem.ToString()}.xml;Version=3";
                string column = "Model";
                _models = SQLiteMethods.ReturnList(cs, query, column);
                models.ItemsSource = _models;
            }
            catch (Exception)
            {
                // A new list is made, so the list the other combo box shows is left as it was.
                _models = new List<string>();
                models.ItemsSource = _models;
            }
        }
        /// <summary>
        /// Returns the bare names, extension included, of the files directly in folder, skipping
        /// names that begin with a dot and sorting the rest with the default string comparer.
        /// </summary>
        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> files = new List<string>();
            string[] filePaths = Directory.GetFiles(folder);
            foreach (var filePath in filePaths)
            {
                if (Path.GetFileName(filePath).StartsWith("."))
                    continue;
                files.Add(Path.GetFileName(filePath));
            }
            files = files.OrderBy(x => x).ToList();
            return files;
        }



        /// <summary>
        /// Reloads the first side's models whenever its manufacturer changes; the second handler
        /// does the same for the other side.
        /// </summary>
        private void Manufacturer1Combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetModelsFromDatabase(Manufacturer1Combobox, Model1Combobox);
        }

        private void Manufacturer2Combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetModelsFromDatabase(Manufacturer2Combobox, Model2Combobox);
        }

        /// <summary>
        /// Checks and saves the chosen pair; both branches read all stored pairs first and differ
        /// only in the final query.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!_edit)
            {
                List<Analog> list = SoftDatabase.ReturnAnalogs($"Data Source={_addressOfBases}\\Parameters.sqlite3", "SELECT * FROM Analogs");
                bool exists = false;
                foreach (Analog analog in list)
                {
                    try
                    {
                        // Pairs are unordered: choosing Alpha/M1 with Beta/M2 also matches a
                        // stored Beta/M2 with Alpha/M1. In edit mode the stored original itself
                        // counts, so submitting unchanged values reports that the item exists.
                        if ((analog.Manufacturer1 == Manufacturer1Combobox.SelectedItem.ToString() && analog.Model1 == Model1Combobox.SelectedItem.ToString() && analog.Manufacturer2 == Manufacturer2Combobox.SelectedItem.ToString() && analog.Model2 == Model2Combobox.SelectedItem.ToString())
                           || (analog.Manufacturer2 == Manufacturer1Combobox.SelectedItem.ToString() && analog.Model2 == Model1Combobox.SelectedItem.ToString() && analog.Manufacturer1 == Manufacturer2Combobox.SelectedItem.ToString() && analog.Model1 == Model2Combobox.SelectedItem.ToString()))
                        {
                            exists = true;
                        }
                    }
                    catch (Exception)
                    {
                        // A combo box with nothing selected makes ToString throw on the null
                        // SelectedItem, which ends here with this message and nothing saved.
                        MessageBox.Show("Please, insert correct values!");
                        return;
                    }
                }
                // With an empty table the loop never runs, so an empty selection is caught instead
                // by the try around the insert.
                if (!exists)
                {
                    try
                    {
                        SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", string.Format("INSERT INTO Analogs(manufacturer1,model1,manufacturer2,model2) VALUES('{0}','{1}','{2}','{3}');",
                        new string[4]
                            {
                             Escape(Manufacturer1Combobox.SelectedItem.ToString()),
                                           Escape(Model1Combobox.SelectedItem.ToString()),
                                           Escape(Manufacturer2Combobox.SelectedItem.ToString()),
                                           Escape(Model2Combobox.SelectedItem.ToString())
                            }));
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Please, insert correct values!");
                        return;
                    }
                    // Setting DialogResult on a window shown with ShowDialog closes it and makes
                    // ShowDialog return true.
                    DialogResult = true;
                    Close();
                }
                else
                    MessageBox.Show("This item already exists");
            }
            else
            {
                List<Analog> list = SoftDatabase.ReturnAnalogs($"Data Source={_addressOfBases}\\Parameters.sqlite3", "SELECT * FROM Analogs");
                bool exists = false;
                foreach (Analog analog in list)
                {
                    try
                    {
                        if ((analog.Manufacturer1 == Manufacturer1Combobox.SelectedItem.ToString() && analog.Model1 == Model1Combobox.SelectedItem.ToString() && analog.Manufacturer2 == Manufacturer2Combobox.SelectedItem.ToString() && analog.Model2 == Model2Combobox.SelectedItem.ToString())
                           || (analog.Manufacturer2 == Manufacturer1Combobox.SelectedItem.ToString() && analog.Model2 == Model1Combobox.SelectedItem.ToString() && analog.Manufacturer1 == Manufacturer2Combobox.SelectedItem.ToString() && analog.Model1 == Model2Combobox.SelectedItem.ToString()))
                        {
                            exists = true;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Please, insert correct values!");
                        return;
                    }
                }
                if (!exists)
                {
                    try
                    {
                        // The WHERE clause finds the original row by all four old values, so every
                        // stored row equal to the original in that exact order is rewritten.
                        SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", string.Format("UPDATE Analogs SET manufacturer1 = '{0}', model1 = '{1}',manufacturer2 = '{2}', model2 = '{3}' WHERE manufacturer1 = '{4}' AND model1 = '{5}' AND manufacturer2 = '{6}' AND model2 = '{7}'",
                        new string[8]
                            {
                             Escape(Manufacturer1Combobox.SelectedItem.ToString()),
                                           Escape(Model1Combobox.SelectedItem.ToString()),
                                           Escape(Manufacturer2Combobox.SelectedItem.ToString()),
                                           Escape(Model2Combobox.SelectedItem.ToString()),
                                           Escape(_analog.Manufacturer1),
                                           Escape(_analog.Model1),
                                           Escape(_analog.Manufacturer2),
                                           Escape(_analog.Model2)
                            }));
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Please, insert correct values!");
                        return;
                    }
                    DialogResult = true;
                    Close();
                }
                else
                    MessageBox.Show("This item already exists");
            }
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            // Makes ShowDialog return false; nothing is written.
            DialogResult = false;
            Close();
        }
    }
}
