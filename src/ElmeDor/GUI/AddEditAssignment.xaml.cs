/*
 * Add and edit dialog for one row of the Assignments table in the SQLite file whose path the
 * caller passes in. Both constructors fill the family drop-down from the families already stored.
 * The editing constructor also pre-fills the text boxes and keeps the row's original Manufacturer,
 * Model and Description, which later identify the row to change. On submit the handler checks the
 * required fields and opens its own connection. It then either updates the original row after
 * confirmation or inserts a new one, and sets DialogResult to true so the owning window reloads
 * its grid.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using static ElmeDor.GUI.Assignments;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for AddEditAssignment.xaml
    /// </summary>
    public partial class AddEditAssignment : Window
    {
        /// <summary>
        /// Path of the database file; both constructors set it before GetFamilies opens a
        /// connection with it.
        /// </summary>
        string databasePath = string.Empty;
        /// <summary>
        /// These three stay null in add mode. In edit mode they keep the row's values as loaded, so
        /// they still name the stored row after the user has changed the text boxes.
        /// </summary>
        string originalManufacturer = null;
        string originalModel = null;
        string originalDescription = null;

        public AddEditAssignment(string path)
        {
            InitializeComponent();
            databasePath = path;
            // The list only suggests families: submit reads the combo box's Text, not
            // SelectedItem.
            List<string> families = GetFamilies();
            FamilyComboBox.ItemsSource = families;

        }

        public AddEditAssignment(string path, Assignment assignment)
        {
            InitializeComponent();
            databasePath = path;

            ManufacturerTextBox.Text = assignment.Manufacturer;
            ModelTextBox.Text = assignment.Model;
            DescriptionTextBox.Text = assignment.Description;
            List<string> families = GetFamilies();
            FamilyComboBox.ItemsSource = families;
            // SelectedItem is set after ItemsSource so there is a list to match against. A row
            // whose Family was NULL arrives here as an empty string, which GetFamilies never
            // lists, so nothing is selected.
            FamilyComboBox.SelectedItem = assignment.Family;

            originalManufacturer = assignment.Manufacturer;
            originalModel = assignment.Model;
            originalDescription = assignment.Description;
        }

        /// <summary>
        /// Returns each distinct Family in ascending order. NULL values are dropped by the IsDBNull
        /// check, but an empty string would still be listed.
        /// </summary>
        List<string> GetFamilies()
        {
            List<string> families = new List<string>();

            string connectionString = $"Data Source={databasePath};";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                string selectQuery = "SELECT DISTINCT Family FROM Assignments ORDER BY Family ASC;";
                using (SQLiteCommand cmd = new SQLiteCommand(selectQuery, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                families.Add(reader.GetString(0));
                        }
                    }
                }
            }

            return families;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Values are trimmed, so a Model of only spaces counts as empty and fails the
                // required-field check.
                string manufacturer = ManufacturerTextBox.Text.Trim();
                string model = ModelTextBox.Text.Trim();
                string description = DescriptionTextBox.Text.Trim();
                string family = FamilyComboBox.Text.Trim();

                string connectionString = $"Data Source={databasePath};";

                // Απαιτούμενα πεδία
                if (string.IsNullOrEmpty(manufacturer) || string.IsNullOrEmpty(model))
                {
                    MessageBox.Show("Manufacturer and Model are required.");
                    return;
                }

                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();

                    // 1. Έλεγχος αν υπάρχει ήδη ακριβώς το ίδιο ζευγάρι
                    string checkQuery = @"
SELECT COUNT(*) FROM Assignments
WHERE Manufacturer = @Manufacturer AND Model = @Model AND Description = @Description;";

                    int? count = null;
                    using (SQLiteCommand checkCmd = new SQLiteCommand(checkQuery, conn))
                    {
                        // The check uses the original values, not the edited ones, so it asks
                        // whether the row being edited is still in the table; in add mode all
                        // three are null.
                        checkCmd.Parameters.AddWithValue("@Manufacturer", originalManufacturer);
                        checkCmd.Parameters.AddWithValue("@Model", originalModel);
                        checkCmd.Parameters.AddWithValue("@Description", originalDescription);

                        // COUNT(*) always yields one row, so count is normally set here; the null
                        // and DBNull tests only guard the ExecuteScalar result.
                        object res = checkCmd.ExecuteScalar();
                        if (res != null && res != DBNull.Value)
                            count = Convert.ToInt32(res);
                    }

                    // True only after the editing constructor, which copies all three originals
                    // from the assignment.
                    bool isSelected = originalManufacturer != null && originalModel != null && originalDescription != null;

                    // 2. Αν υπάρχει ήδη, ρώτα τον χρήστη για ενημέρωση
                    if (count.HasValue && count.Value > 0 && isSelected)
                    {
                        // Example: editing (A, X, d) to (A, Y, d) finds the old row, count is 1
                        // and this prompt appears. Yes rewrites every row matching the old three
                        // values, Family included. No writes nothing, yet the dialog still closes
                        // with DialogResult true below.
                        var result = MessageBox.Show("This entry already exists. Do you want to update it?",
                                                    "Update Confirmation",
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Κάνε update
                            string updateQuery = @"
UPDATE Assignments 
SET Manufacturer = @Manufacturer, Model = @Model, Description = @Description, Family = @Family
WHERE Manufacturer = @OldManufacturer and Model = @OldModel and Description = @OldDescription;";

                            using (SQLiteCommand updateCmd = new SQLiteCommand(updateQuery, conn))
                            {
                                updateCmd.Parameters.AddWithValue("@Manufacturer", manufacturer);
                                updateCmd.Parameters.AddWithValue("@Model", model);
                                updateCmd.Parameters.AddWithValue("@Description", description);
                                updateCmd.Parameters.AddWithValue("@Family", family);
                                updateCmd.Parameters.AddWithValue("@OldManufacturer", originalManufacturer);
                                updateCmd.Parameters.AddWithValue("@OldModel", originalModel);
                                updateCmd.Parameters.AddWithValue("@OldDescription", originalDescription);
                                updateCmd.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        // 3. Αν δεν υπάρχει, κάνε insert
                        string insertQuery = @"
INSERT INTO Assignments (Manufacturer, Model, Description, Family) 
VALUES (@Manufacturer, @Model, @Description, @Family);";

                        // Reached in add mode, or in edit mode when the original row is no longer
                        // found; in that case the edited values are added as a new row.
                        using (SQLiteCommand insertCmd = new SQLiteCommand(insertQuery, conn))
                        {
                            insertCmd.Parameters.AddWithValue("@Manufacturer", manufacturer);
                            insertCmd.Parameters.AddWithValue("@Model", model);
                            insertCmd.Parameters.AddWithValue("@Description", description);
                            insertCmd.Parameters.AddWithValue("@Family", family);
                            insertCmd.ExecuteNonQuery();
                        }
                    }
                }

                // Set only when no exception occurred; on an error the message is shown and the
                // window stays open for another try.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
