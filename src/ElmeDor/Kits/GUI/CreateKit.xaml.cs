/*
 * Collects a kit title and version, refuses a pair that is already stored, and inserts a new row
 * into the Kits table of Parameters.sqlite3 in the configured database folder. After a successful
 * insert the dialog closes with DialogResult true. The caller can then read the saved pair through
 * ReturnKitTitle and ReturnKitVersion.
 */
using ElmeDor.Kits.VM;
using SpreadsheetLight;
using System;
using System.Windows;
using System.Windows.Controls;
using ElmeDor.Classes;

namespace ElmeDor.Kits.GUI
{
    /// <summary>
    /// Interaction logic for CreateKit.xaml
    /// </summary>
    public partial class CreateKit : Window
    {
        /// <summary>
        /// These are set only after a successful insert, so they stay empty when the dialog is
        /// cancelled or closed another way.
        /// </summary>
        private string _kitTitle = "";
        private string _kitVersion = "";
        public CreateKit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prefills both boxes from an existing kit. Create still inserts a new row rather than
        /// updating this kit.
        /// </summary>
        public CreateKit(Kit kit)
        {
            InitializeComponent();
            KitTitleTextBox.Text = kit.KitTitle;
            KitVersionTextBox.Text = kit.KitVersion;
        }

        private void CreateKitBTN_Click(object sender, RoutedEventArgs e)
        {
            string kitTitle = KitTitleTextBox.Text;
            string kitVersion = KitVersionTextBox.Text;
            // If either box is empty, the click does nothing and shows no message.
            if (!string.IsNullOrEmpty(kitTitle) && !string.IsNullOrEmpty(kitVersion))
            {
                // A new view model loads every kit from the database. Both fields must match
                // exactly, and case counts, so "Kit A"/"1" and "kit a"/"1" are different kits.
                KitsVM kits = new KitsVM();
                bool exists = false;
                foreach (Kit k in kits.KitsItems)
                {
                    if (k.KitTitle == kitTitle && k.KitVersion == kitVersion)
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    string addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;
                    // Doubling each single quote keeps a title such as O'Neil inside its SQL
                    // string literal.
                    SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", $"INSERT INTO Kits(kit_title,kit_version) VALUES('{kitTitle.Replace("'", "''")}','{kitVersion.Replace("'", "''")}');");
                    _kitTitle = kitTitle;
                    _kitVersion = kitVersion;
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    MessageBox.Show("This kit already exists");
                }
            }
        }

        /// <summary>
        /// Read this after ShowDialog returns true, since it is empty otherwise.
        /// </summary>
        public string ReturnKitTitle()
        {
            return _kitTitle;
        }

        public string ReturnKitVersion()
        {
            return _kitVersion;
        }
    }
}
