/*
 * Chooser that lets the user pick one of ten sections and opens the matching window. The section
 * names live in the access list and are compared as exact strings in both SubmitBTN_Click and
 * AccessComboBox_SelectionChanged, so a rename must be made in all three places. Submit closes
 * this window before showing the next one modally, and a separate button compares the running
 * version with a text file fetched over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for SelectAccess.xaml
    /// </summary>
    public partial class SelectUser : Window
    {
        /// <summary>
        /// Order here sets the order in the combo box; entries are matched by text, not by index.
        /// </summary>
        List<string> access = new List<string>();

        public SelectUser()
        {
            InitializeComponent();
            access.Add("Device edit");
            access.Add("Parameters edit");
            access.Add("Equipment Lists");
            access.Add("Analogs");
            access.Add("Kits");
            access.Add("Layers");
            access.Add("Assignments");
            access.Add("Manufacturer Aliases");
            access.Add("Settings");
            access.Add("Backup/Restore");
            AccessComboBox.ItemsSource = access;
            // Index 0 makes "Device edit" the default so Submit starts with an item selected, and
            // IsEditable false keeps users from typing a name that matches no branch.
            AccessComboBox.SelectedIndex = 0;
            AccessComboBox.IsEditable = false;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Each branch builds the target window, closes this one, then blocks in ShowDialog
            // until the target closes; a selection matching no branch does nothing.
            if(AccessComboBox.SelectedItem.ToString() == "Device edit")
            {
                ZenvaVan.MainWindow mainWindow = new ZenvaVan.MainWindow();
                Close();                
                // Only HttpRequestException from the device window is caught here and reported
                // through a WinForms message box; other exceptions propagate out of the click
                // handler.
                try
                {
                    mainWindow.ShowDialog();
                }
                catch (System.Net.Http.HttpRequestException)
                {
                    System.Windows.Forms.MessageBox.Show("Check your internet connection and restart the software.");
                }
            }
            else if(AccessComboBox.SelectedItem.ToString() == "Parameters edit")
            {
                ZenvaVan.Parameters parameters = new ZenvaVan.Parameters();
                Close();
                parameters.ShowDialog();
            }
            else if(AccessComboBox.SelectedItem.ToString() == "Equipment Lists")
            {
                WorkWithEquipmentLists workWithEquipmentLists = new WorkWithEquipmentLists();
                Close();
                workWithEquipmentLists.ShowDialog();
            }
            else if(AccessComboBox.SelectedItem.ToString() == "Analogs")
            {
                ElmeDor.Analogs.GUI.Analogs analogs = new ElmeDor.Analogs.GUI.Analogs();
                Close();
                analogs.ShowDialog();
            }
            else if (AccessComboBox.SelectedItem.ToString() == "Kits")
            {
                ElmeDor.Kits.GUI.Kits kits = new Kits.GUI.Kits();
                Close();
                kits.ShowDialog();
            }
            else if (AccessComboBox.SelectedItem.ToString() == "Layers")
            {
                ElmeDor.LayersGUI.LayersGUI layersGUI = new LayersGUI.LayersGUI();
                Close();
                layersGUI.ShowDialog();
            }
            else if (AccessComboBox.SelectedItem.ToString() == "Settings")
            {
                ElmeDor.Settings.Settings settings = new Settings.Settings();
                Close();
                settings.ShowDialog();
            }
            else if (AccessComboBox.SelectedItem.ToString() == "Assignments")
            {
                Assignments assignments = new Assignments();
                Close();
                assignments.ShowDialog();
            }
            else if(AccessComboBox.SelectedItem.ToString() == "Backup/Restore")
            {
                BackupRestore backupRestore = new BackupRestore();
                Close();
                backupRestore.ShowDialog();
            }
            else if(AccessComboBox.SelectedItem.ToString() == "Manufacturer Aliases")
            {
                ManufacturerAliases manufacturerAliases = new ManufacturerAliases();
                Close();
                manufacturerAliases.ShowDialog();
            }
        }

        private void AccessComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try 
            {
                // Every comparison sits inside the try, so any exception leaves the previous
                // description text in place.
                if (AccessComboBox.SelectedItem.ToString() == "Device edit" || AccessComboBox.SelectedItem == null)
                {
                    SelectedDescriptionTextBlock.Text = "Full access to databases and parameters.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Parameters edit")
                {
                    SelectedDescriptionTextBlock.Text = "Access to parameters.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Equipment Lists")
                {
                    SelectedDescriptionTextBlock.Text = "Create and edit equipment lists.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Analogs")
                {
                    SelectedDescriptionTextBlock.Text = "Create and edit analogs.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Kits")
                {
                    SelectedDescriptionTextBlock.Text = "Create and edit kits.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Layers")
                {
                    SelectedDescriptionTextBlock.Text = "Create and edit custom layers.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Settings")
                {
                    SelectedDescriptionTextBlock.Text = "Settings.";
                }
                else if (AccessComboBox.SelectedItem.ToString() == "Assignments")
                {
                    SelectedDescriptionTextBlock.Text = "Create and edits device assignments";
                }
                else if(AccessComboBox.SelectedItem.ToString() == "Backup/Restore")
                {
                    SelectedDescriptionTextBlock.Text = "Backup and Restore Databases";
                }
                else if(AccessComboBox.SelectedItem.ToString() == "Manufacturer Aliases")
                {
                    SelectedDescriptionTextBlock.Text = "Manage Manufacturer Aliases";
                }
                else
                {
                    SelectedDescriptionTextBlock.Text = "Nothing selected";
                }
            } 
            catch (Exception)
            {

            }
        }

        private void CheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            string currentVersion = ElmeDor.Additional.StaticProperties.VersionNumber;
            string versionFileUrl = "https://support.example/files/s/SHARE_ID/download/dm_version.txt";

            try
            {
                string remoteVersion = DownloadText(versionFileUrl);
                // Trimming removes whitespace such as a trailing newline in the remote file, which
                // would otherwise make equal versions compare unequal.
                remoteVersion = remoteVersion.Trim();

                // Any difference opens UpdateForm, whether the remote version is newer or older:
                // with "1.2" local and "1.3" remote the form opens, while "1.2" against "1.2"
                // shows the up-to-date message.
                if (!string.Equals(currentVersion, remoteVersion, StringComparison.Ordinal))
                {
                    // UpdateForm receives the trimmed remote version.
                    UpdateForm updateForm = new UpdateForm(remoteVersion);
                    updateForm.ShowDialog();
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                        "You are running the most up-to-date version of the software.",
                        "Version Check",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Network failures, timeouts and non-success HTTP statuses all end up here with
                // their message shown.
                System.Windows.Forms.MessageBox.Show(
                    "Error while checking version:\n" + ex.Message,
                    "Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Blocks the caller until the whole response body has arrived as a string.
        /// </summary>
        private static string DownloadText(string url)
        {
            // это позволяет вызывать асинхронный код из синхронного кода
            return System.Threading.Tasks.Task.Run(async () =>
            {
                // Running the request on a thread-pool task keeps its continuation off the WPF UI
                // context, so blocking on GetResult does not deadlock; GetResult also rethrows the
                // original exception instead of an AggregateException, which gives the caller's
                // message its real text. A new client is created and disposed on each call.
                using (var client = new System.Net.Http.HttpClient())
                {
                    return await client.GetStringAsync(url);
                }
            }).GetAwaiter().GetResult();
        }
    }
}
