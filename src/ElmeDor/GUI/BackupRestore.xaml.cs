/*
 * Window that backs up the whole database folder to a ZIP archive and restores one over it. The
 * constructor resolves the folder the same way as the assignments window, from settings or from a
 * folder browser whose choice is saved, and shows it in the label. Backup zips the folder's
 * contents without the folder itself, and restore extracts entries relative to that folder. An
 * archive made here therefore restores into the same layout. Restore records what each written
 * file held and writes it back when an entry fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using WK.Libraries.BetterFolderBrowserNS;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for BackupRestore.xaml
    /// </summary>
    public partial class BackupRestore : Window
    {
        string databaseFolder = string.Empty;
        public BackupRestore()
        {
            InitializeComponent();
            string path = Properties.Settings.Default.PathToDatabases;
            if (path == "" || path == @"C:\\" || !Directory.Exists(path))
            {
                BetterFolderBrowser bfb = new BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // User pressed OK, use the selected folder

                    Properties.Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Properties.Settings.Default.Save();
                    databaseFolder = bfb.SelectedPath;
                }
                else
                {
                    // Cancelling returns before the label is set, and the buttons then work with
                    // an empty databaseFolder.
                    return;
                }
            }
            else
            {
                databaseFolder = path;

            }
            ((TextBlock)WorkFolderLabel.Content).Text = databaseFolder;
        }

        private void BackupBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The suggested name carries the time down to the second, so backups taken at
                // different times get distinct names.
                string defaultName = $"galririo_databases_backup_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.zip";

                var dlg = new Microsoft.Win32.SaveFileDialog
                {
                    Title = "Save Backup As",
                    Filter = "ZIP Archive (*.zip)|*.zip",
                    FileName = defaultName
                };

                // ShowDialog returns false or null on cancel; only true goes on to the backup.
                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    // Both paths end in a separator before the prefix test. With folder D:\Data, a
                    // target in D:\Data\old\ starts with "D:\Data\" and is rejected, while
                    // D:\Data2\ does not and is allowed; case is ignored. CreateFromDirectory is
                    // called with includeBaseDirectory false, so entry names are relative to the
                    // folder root, which is what restore expects.
                    try
                    {
                        // An archive in the database folder or one of its subfolders is rejected
                        // because CreateFromDirectory would be writing into the tree it is reading.
                        string selectedFolder = Path.GetFullPath(System.IO.Path.GetDirectoryName(dlg.FileName)) + Path.DirectorySeparatorChar;

                        // Compare with the database folder
                        if (!selectedFolder.StartsWith(Path.GetFullPath(databaseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        {
                            // The selected folder (selectedFolder) is different from the database folder (databaseFolder)
                            if (System.IO.Directory.Exists(databaseFolder))
                            {
                                // Create a zip that includes all files and subdirectories of the database folder
                                ZipFile.CreateFromDirectory(databaseFolder, dlg.FileName, CompressionLevel.Optimal, false);
                                MessageBox.Show("Backup created successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                MessageBox.Show("Source folder not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show("You can't save the backup to the working database folder.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This inner catch labels archive errors; the outer catch covers failures
                        // while building or showing the dialog.
                        MessageBox.Show("Error while creating backup: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "Select Backup Archive to Restore",
                    Filter = "ZIP Archive (*.zip)|*.zip"
                };

                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    var confirm = MessageBox.Show("Restoring from this backup will overwrite all existing files in the database folder. Are you sure you want to continue?",
                        "Confirm Restore", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    // Any answer but Yes leaves the folder untouched.
                    if (confirm != MessageBoxResult.Yes) return;

                    try
                    {
                        if (!Directory.Exists(databaseFolder))
                        {
                            // A missing folder is recreated so extraction has a target.
                            Directory.CreateDirectory(databaseFolder);
                        }

                        string baseFolder = Path.GetFullPath(databaseFolder);
                        if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            // The trailing separator makes the prefix test exact: "D:\Data\" does
                            // not accept "D:\Data2\file".
                            baseFolder += Path.DirectorySeparatorChar;
                        }

                        // What each written file held before (null for a new file), put back when
                        // an entry fails, so a failed restore leaves the folder as it was.
                        var previous = new Dictionary<string, byte[]>();
                        // The try is the body of the using, so the rollback in catch runs before
                        // the archive is disposed. The rethrow then reaches the outer catch that
                        // shows the error.
                        using (ZipArchive archive = ZipFile.OpenRead(dlg.FileName))
                        try
                        {
                            foreach (var entry in archive.Entries)
                            {
                                // An entry whose name resolves outside the folder, for example one
                                // that climbs above it with "..", is skipped and not extracted.
                                string destinationPath = Path.GetFullPath(Path.Combine(databaseFolder, entry.FullName));
                                if (!destinationPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                string destinationDir = Path.GetDirectoryName(destinationPath);
                                if (!string.IsNullOrEmpty(destinationDir))
                                {
                                    // Folders are created for directory entries too, so empty
                                    // folders stored in the archive are recreated.
                                    Directory.CreateDirectory(destinationDir);
                                }

                                if (!string.IsNullOrEmpty(entry.Name)) // This protects against directories stored as separate entries
                                {
                                    // Extraction stops at the first failing entry, such as a file
                                    // locked by an open connection, and the files written before
                                    // it get their old content back.
                                    if (!previous.ContainsKey(destinationPath))
                                        previous[destinationPath] = File.Exists(destinationPath) ? File.ReadAllBytes(destinationPath) : null;
                                    // Only the first content recorded for a path is kept. If the
                                    // archive holds the same path twice, rollback restores the
                                    // file as it was before the restore, not the first extracted
                                    // copy.
                                    entry.ExtractToFile(destinationPath, overwrite: true);
                                }
                            }
                        }
                        catch
                        {
                            // Files that did not exist before (null) are deleted, and the rest get
                            // their old bytes back; directories created along the way are left in
                            // place.
                            foreach (var file in previous)
                            {
                                if (file.Value == null) File.Delete(file.Key);
                                else File.WriteAllBytes(file.Key, file.Value);
                            }
                            // Rethrowing keeps the original exception, so its message is the one
                            // shown to the user.
                            throw;
                        }

                        // Reached only when every entry was extracted or skipped.
                        MessageBox.Show("Restore completed successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error while restoring backup: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as in the assignments window: confirm, close this window, then open the user
        /// selection modally.
        /// </summary>
        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to change the mode of the GALRIRIO Database Manager?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SelectUser window = new SelectUser();
                this.Close();
                window.ShowDialog();
            }
        }
    }
}
