/*
 * Dialog for picking one kit and a quantity. Each constructor first makes sure the Kits table
 * exists in Parameters.sqlite3 inside the PathToDatabases folder. It then lists every kit as its
 * title and version joined by a space; the edit constructor also preselects an entry and fills in
 * the quantity from a KitQuantity. Submit stores the choice and closes with DialogResult true, and
 * the caller then reads it back through ReturnKit and ReturnQuantity.
 */
using ElmeDor.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.Data.SQLite;
using WK.Libraries.BetterFolderBrowserNS;

namespace ElmeDor.Kits.GUI
{
    /// <summary>
    /// Логика взаимодействия для SelectKit.xaml
    /// </summary>
    public partial class SelectKit : Window
    {
        private string _addressOfBases = "";
        /// <summary>
        /// Title and version text of the chosen kit; it stays null until Submit succeeds.
        /// </summary>
        private string _kit;
        /// <summary>
        /// Returned as 1 only when Submit never ran, since Submit replaces it with the box text,
        /// which may be empty.
        /// </summary>
        private string _quantity = "1";
        private bool _edit = false;
        /// <summary>
        /// Constructor for the class SelectKit.
        /// </summary>
        public SelectKit()
        {
            InitializeComponent();
            string path = Properties.Settings.Default.PathToDatabases;
            _addressOfBases = path;
            SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                @"CREATE TABLE IF NOT EXISTS Kits ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            kit_title VARCHAR(250),
		                                                    kit_version VARCHAR(250))");
            List<Kit> kits = SoftDatabase.ReturnKits($@"Data Source={path}\Parameters.sqlite3", "SELECT * FROM Kits");
            // The items are display strings, not Kit objects, so the chosen kit is known only by
            // this title, space, version text.
            KitComboBox.ItemsSource = kits.Select(x => string.Format("{0} {1}", x.KitTitle,x.KitVersion)).ToList();
            _edit = false;
        }

        /// <summary>
        /// Constructor for edit the class SelectKit.
        /// </summary>
        /// <param name="kq">Object of KitQuantity.</param>
        public SelectKit(KitQuantity kq)
        {
            InitializeComponent();
            string path = Properties.Settings.Default.PathToDatabases;
            _addressOfBases = path;
            SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                @"CREATE TABLE IF NOT EXISTS Kits ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            kit_title VARCHAR(250),
		                                                    kit_version VARCHAR(250))");
            List<Kit> kits = SoftDatabase.ReturnKits($@"Data Source={path}\Parameters.sqlite3", "SELECT * FROM Kits");
            KitComboBox.ItemsSource = kits.Select(x => string.Format("{0} {1}", x.KitTitle, x.KitVersion)).ToList();
            // Selects an entry only when kq.Kit equals one of the strings built above.
            KitComboBox.SelectedItem = kq.Kit;
            QuantityTextBox.Text = kq.Quantity;
            _edit = true;
        }


        /// <summary>
        /// To submit kit with quantity.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throws when no kit is selected; the catch turns that into a message and the
                // dialog stays open.
                _kit = KitComboBox.SelectedItem.ToString();
                _quantity = QuantityTextBox.Text;
            }
            catch (Exception)
            {
                MessageBox.Show("Please, insert correct values!");
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// To return kit.
        /// </summary>
        /// <returns>string</returns>
        public string ReturnKit()
        {
            return _kit;
        }

        /// <summary>
        /// To return quantity.
        /// </summary>
        /// <returns>string</returns>
        public string ReturnQuantity()
        {
            return _quantity;
        }

        /// <summary>
        /// To close window.
        /// </summary>
        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// To check if the symbols in the textbox is numbers.
        /// </summary>
        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first input character is tested: control characters pass, and any other
            // non-digit is marked handled so it never reaches the box.
            if (!Char.IsControl(e.Text, 0))
            {
                if (!Char.IsDigit(e.Text, 0))
                {
                    e.Handled = true;
                }
            }
        }
    }
}
