/*
 * Dialog that adds or edits one additional item, a description and a quantity, belonging to a kit
 * in the KitsAdditional table. The constructor chosen sets the mode: the Kit constructor inserts
 * rows tied to kit.ID, and the KitAdditional constructor updates the existing row by its ID. Every
 * submit writes straight to the database and closes with DialogResult true. "Submit and add" also
 * sets a flag, read through GetShowAgain, so the caller can open the dialog again for the next
 * item.
 */
using ElmeDor.Classes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElmeDor.Kits.GUI
{
    /// <summary>
    /// Interaction logic for CreateKitAdditional.xaml
    /// </summary>
    public partial class CreateKitAdditional : Window
    {
        private List<string> _models = new List<string>();
        private List<string> _manufacturers = new List<string>();
        private bool _edit = false;
        private string _addressOfBases = "";
        /// <summary>
        /// Only "Submit and add" sets this, so it stays false after Submit or Cancel.
        /// </summary>
        private bool _showAgain = false;
        private KitAdditional _additional;
        private Kit _kit;

        public CreateKitAdditional(Kit kit)
        {
            InitializeComponent();
            _addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;
            _edit = false;
            _kit = kit;
            // A new item starts with a quantity of 1.
            QuantityTextBox.Text = "1";
        }

        /// <summary>
        /// Edit mode keeps _kit unset; Submit then updates the row by _additional.ID instead of inserting,
        /// and "Submit and add", which needs the kit, is not offered.
        /// </summary>
        public CreateKitAdditional(KitAdditional additional)
        {
            InitializeComponent();
            _additional = additional;
            _addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;
            _edit = true;
            AdditionalTextBox.Text = additional.Description;
            // The quantity is kept and stored as text, not as a number.
            QuantityTextBox.Text = additional.Quantity;
            SubmitAndAddBTN.Visibility = Visibility.Hidden;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!_edit)
            {
                // Description and quantity have their single quotes doubled to stay inside the SQL
                // literals. kit_id comes from the kit passed to the constructor. Nothing here
                // stops an empty quantity from being stored.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"INSERT INTO KitsAdditional(description,quantity,kit_id) VALUES('{AdditionalTextBox.Text.Replace("'", "''")}','{QuantityTextBox.Text.Replace("'", "''")}','{_kit.ID}');");
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                
                // Only description and quantity change; the row keeps its kit_id.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"UPDATE KitsAdditional SET description = '{AdditionalTextBox.Text.Replace("'", "''")}', quantity = '{QuantityTextBox.Text.Replace("'", "''")}' WHERE id = '{_additional.ID}'");
                this.DialogResult = true;
                this.Close();
            }

        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Rejects typed input whose first character is neither a digit nor a control character, so
        /// typing "1a" leaves "1".
        /// </summary>
        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsControl(e.Text, 0) && !char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// True only when the dialog was closed through "Submit and add".
        /// </summary>
        public bool GetShowAgain()
        {
            return _showAgain;
        }

        /// <summary>
        /// Inserts under _kit; only add mode offers it.
        /// </summary>
        private void SubmitAndAddBTN_Click(object sender, RoutedEventArgs e)
        {
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"INSERT INTO KitsAdditional(description,quantity,kit_id) VALUES('{AdditionalTextBox.Text.Replace("'", "''")}','{QuantityTextBox.Text.Replace("'", "''")}','{_kit.ID}');");
            _showAgain = true;
            this.DialogResult = true;
            this.Close();
        }
    }
}
