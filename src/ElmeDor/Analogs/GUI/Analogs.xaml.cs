/*
 * Opens the Analogs mode on the databases folder, asking for a folder when the stored one is unset
 * or missing. It makes sure Parameters.sqlite3 has the Analogs table and lays out its pairs.
 * Adding a pair reloads the whole list.
 */
using ElmeDor.Additional;
using ElmeDor.Classes;
using ElmeDor.GUI;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.Analogs.GUI
{
    using Settings = ElmeDor.Properties.Settings;
    /// <summary>
    /// The Analogs mode: every pair of the Analogs table as an AnalogUC row, 40 apart from the top.
    /// </summary>
    public partial class Analogs : Window
    {
        /// <summary>
        /// Each row pairs one manufacturer and model with another. The statement runs on every
        /// opening and does nothing once the table exists.
        /// </summary>
        public const string CreateAnalogsTable = "CREATE TABLE IF NOT EXISTS Analogs ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer1 VARCHAR(250), model1 VARCHAR(250), manufacturer2 VARCHAR(250), model2 VARCHAR(250))";
        private string _addressOfBases = "";

        public Analogs()
        {
            InitializeComponent();
            string path = Settings.Default.PathToDatabases;
            if (path == "" || path == @"C:\\" || !Directory.Exists(path))
            {
                WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser bfb = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The choice is saved, so later openings find the folder and skip the picker.
                    // Cancelling returns before the title, table and rows are set.
                    Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Settings.Default.Save();
                    path = bfb.SelectedPath;
                }
                else
                    return;
            }
            _addressOfBases = path;
            Title = StaticProperties.Version + _addressOfBases + "                    Mode: Analogs";
            SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", CreateAnalogsTable);
            LoadAnalogs();
        }

        private void LoadAnalogs()
        {
            // Rebuilds from scratch: row n (counting from 0) sits at top n*40 and the canvas grows
            // 40 per row. For example, three pairs give tops 0, 40, 80 and height 120.
            MainCanvas.Children.Clear();
            MainCanvas.Height = 0;
            foreach (Analog item in SoftDatabase.ReturnAnalogs($@"Data Source={_addressOfBases}\Parameters.sqlite3", "SELECT * FROM Analogs"))
            {
                MainCanvas.Height += 40;
                AnalogUC uc = new AnalogUC(item);
                MainCanvas.Children.Add(uc);
                Canvas.SetLeft(uc, 20);
                Canvas.SetTop(uc, (MainCanvas.Children.Count - 1) * 40);
            }
        }

        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            AddAnalog addAnalog = new AddAnalog();
            addAnalog.ShowDialog();
            // Reloads whether or not the dialog added a pair.
            LoadAnalogs();
        }

        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to change mode?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SelectUser selectUser = new SelectUser();
                // This window closes first, then the user selection opens modally.
                this.Close();
                selectUser.ShowDialog();
            }
        }
    }
}
