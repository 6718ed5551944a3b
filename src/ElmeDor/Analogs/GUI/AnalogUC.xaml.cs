/*
 * User control that shows one stored analog pair as a row of a list on a Canvas, with delete and
 * edit actions. The constructor fills the four text fields and resolves the databases folder the
 * same way as the other analog views. Deleting or editing changes the Analogs table of
 * Parameters.sqlite3 and then rebuilds the whole list. The canvas is emptied and a new control is
 * made for each stored pair, so the control that was clicked is replaced, not updated.
 */
using ElmeDor.Classes;
using ElmeDor.Properties;
using ElmeDor.SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.Analogs.GUI
{
    using Settings = ElmeDor.Properties.Settings;
    /// <summary>
    /// Логика взаимодействия для AnalogUC.xaml
    /// </summary>
    public partial class AnalogUC : UserControl
    {

        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        /// <summary>
        /// Databases folder holding Parameters.sqlite3; stays empty if the folder dialog is
        /// cancelled.
        /// </summary>
        private string _addressOfBases = "";
        public AnalogUC(Analog analog)
        {
            InitializeComponent();
            Manufacturer1.Text = analog.Manufacturer1;
            Model1.Text = analog.Model1;
            Manufacturer2.Text = analog.Manufacturer2;
            Model2.Text = analog.Model2;
            string path = Settings.Default.PathToDatabases;
            // An empty path, the literal C:\\ value, or a folder that does not exist counts as
            // unset and makes the user pick and save a folder. Every row created during a rebuild
            // runs this check too.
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
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, e.g. A'B becomes A''B; null
        /// stays null.
        /// </summary>
        private static string Escape(string value)
        {
            return value?.Replace("'", "''");
        }

        private void UpBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fills the models combo box from the Model column of Full_Table in the selected
        /// manufacturer's .xml database file and then selects the given model; any failure leaves
        /// the box with an empty list.
        /// </summary>
        private void GetModelsFromDatabase(ComboBox manufacturers, ComboBox models, string model)
        {
            try
            {
                string query = "SELECT Model from Full_Table";
                string cs = @"Data Source = C:\Users\Public\SharedLibrary\" + manufacturers.SelectedItem.ToString() + ".xml;Version=3";
                string column = "Model";
                _models = SQLiteMethods.ReturnList(cs, query, column);
                models.ItemsSource = _models;
                models.SelectedItem = model;
            }
            catch (Exception)
            {
                _models.Clear();
                models.ItemsSource = _models;
            }
        }
        /// <summary>
        /// Returns the names of the files directly in folder, dropping names that start with a dot,
        /// in sorted order.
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

        private void DownBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void StateTextBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void StateTextBox_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The row to delete is matched on all four values in the shown order, so a stored pair
        /// with its sides swapped is not removed.
        /// </summary>
        private void DeleteBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to delete this item?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", string.Format("DELETE from Analogs WHERE manufacturer1='{0}' AND model1 = '{1}' AND manufacturer2 = '{2}' AND model2 = '{3}'",
                                                                                                                        new string[4]
                                                                                                                        {
                                                                                                                             Escape(Manufacturer1.Text),
                                                                                                                            Escape(Model1.Text),
                                                                                                                            Escape(Manufacturer2.Text),
                                                                                                                            Escape(Model2.Text)
                                                                                                                        }));
            }
            // The list is rebuilt even when the user answers No, so the rows are reloaded from the
            // table either way.
            var list = SoftDatabase.ReturnAnalogs($@"Data Source={_addressOfBases}\Parameters.sqlite3", "SELECT * FROM Analogs");
            var canvas = this.Parent as Canvas;
            canvas.Children.Clear();
            canvas.Height = 0;
            foreach (var item in list)
            {
                // The canvas height grows 40 per row from 0, so it fits the rebuilt list.
                canvas.Height += 40;
                var uc = new AnalogUC(item);
                canvas.Children.Add(uc);
                Canvas.SetLeft(uc, 20);
                // Rows stack 40 units apart from the top in table order, each 20 units from the
                // left; e.g. the third row has Top 80.
                Canvas.SetTop(uc, (canvas.Children.Count - 1) * 40);
            }
            foreach (var item in canvas.Children)
            {
                if (item is AnalogUC uc)
                {
                    // Widths come from the canvas's current width so each row ends at its right
                    // edge; e.g. a canvas 500 wide gives rows 480 wide starting at 20. A canvas 20
                    // wide or less leaves the rows at their own width.
                    if (canvas.ActualWidth > 20)
                    {
                        uc.Width = canvas.ActualWidth;
                        uc.Width -= 20;
                    }
                }
            }
        }

        private void EditBTN_Click(object sender, RoutedEventArgs e)
        {
            // The edit dialog gets a new Analog built from the shown text, which it uses to find
            // the original row when saving.
            Analog analog = new Analog();
            analog.Manufacturer1 = Manufacturer1.Text;
            analog.Model1 = Model1.Text;
            analog.Manufacturer2 = Manufacturer2.Text;
            analog.Model2 = Model2.Text;
            AddAnalog addAnalog = new AddAnalog(analog);
            addAnalog.ShowDialog();
            // The list is reloaded whether or not the dialog saved anything.
            var list = SoftDatabase.ReturnAnalogs($@"Data Source={_addressOfBases}\Parameters.sqlite3", "SELECT * FROM Analogs");
            var canvas = this.Parent as Canvas;
            canvas.Children.Clear();
            foreach (var item in list)
            {
                canvas.Height += 40;
                var uc = new AnalogUC(item);
                canvas.Children.Add(uc);
                Canvas.SetLeft(uc, 20);
                Canvas.SetTop(uc, (canvas.Children.Count - 1) * 40);
            }
            foreach (var item in canvas.Children)
            {
                if (item is AnalogUC uc)
                {
                    if (canvas.ActualWidth > 20)
                    {
                        uc.Width = canvas.ActualWidth;
                        uc.Width -= 20;
                    }
                }
            }
        }
    }
}
