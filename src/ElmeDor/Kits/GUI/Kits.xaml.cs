using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.SQLite;
using WK.Libraries.BetterFolderBrowserNS;
using ElmeDor.Classes;
using ElmeDor.Kits.VM;
using ElmeDor.GUI;

namespace ElmeDor.Kits.GUI
{
    /// <summary>
    /// Логика взаимодействия для Kits.xaml
    /// </summary>
    public partial class Kits : Window
    {
        private KitsVM _kvm;
        private string _addressOfBases = "";
        /// <summary>
        /// Opening the window first makes sure a database folder exists, then that
        /// Parameters.sqlite3 and its Kits table exist. Only after that is the grid bound to a
        /// KitsVM.
        /// </summary>
        public Kits()
        {
            InitializeComponent();
            // Create folder with databases
            if (Properties.Settings.Default.PathToDatabases == @"C:\\")
            {
                // The stored setting equals the literal @"C:\\", which is C: followed by two
                // backslashes. The default folder under LocalApplicationData is used only when the
                // setting still equals that literal.
                string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"AVCAD\Databases");
                // The resource copies happen only when the default folder did not exist yet and the
                // resources are found; where they are not, no folder is made, so a later start from
                // the program's folder still fills it.
                if (!Directory.Exists(defaultPath) && Directory.Exists(@"..\..\Database\Databases Resources"))
                {
                    Directory.CreateDirectory(defaultPath);
                    // The source path is relative to the current working directory. The overwrite
                    // flag is false, so any of these files already in the target makes File.Copy
                    // throw, and nothing catches it here.
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"AJA.xml", Path.Combine(defaultPath, "AJA.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Biamp.xml", Path.Combine(defaultPath, "Biamp.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"BlackmagicDesign.xml", Path.Combine(defaultPath, "BlackmagicDesign.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Bosch.xml", Path.Combine(defaultPath, "Bosch.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Crestron.xml", Path.Combine(defaultPath, "Crestron.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Extron.xml", Path.Combine(defaultPath, "Extron.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Gefen.xml", Path.Combine(defaultPath, "Gefen.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"GrassValley.xml", Path.Combine(defaultPath, "GrassValley.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Kramer.xml", Path.Combine(defaultPath, "Kramer.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Qlogic.xml", Path.Combine(defaultPath, "Qlogic.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"QSC.xml", Path.Combine(defaultPath, "QSC.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Samsung.xml", Path.Combine(defaultPath, "Samsung.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources" + @"\" + @"Sennheiser.xml", Path.Combine(defaultPath, "Sennheiser.xml"), false);
                }
                // Set whenever the default folder exists, also when it was made before the setting
                // was reset.
                if (Directory.Exists(defaultPath))
                {
                    Properties.Settings.Default.PathToDatabases = defaultPath;
                    Properties.Settings.Default.Save();
                }
            }
            string path = Properties.Settings.Default.PathToDatabases;
            // An empty, unset (the drive-root marker) or missing path opens a folder picker. The
            // chosen folder is saved so later windows, such as SelectKit, read the same setting.
            if (path == "" || path == @"C:\\" || !Directory.Exists(path))
            {
                BetterFolderBrowser bfb = new BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Properties.Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Properties.Settings.Default.Save();
                    path = bfb.SelectedPath;
                }
                else
                {
                    // If the picker is cancelled, there is no folder to work in: the window closes
                    // as soon as it is shown, before any button can reach the missing _kvm.
                    Loaded += (s, e) => Close();
                    return;
                }
            }
            _addressOfBases = path;
            try
            {
                if (!File.Exists($@"{_addressOfBases}\Parameters.sqlite3"))
                {
                    // CreateFile makes an empty file. The CREATE TABLE IF NOT EXISTS below is safe
                    // to repeat on every open.
                    SQLiteConnection.CreateFile($@"{_addressOfBases}\Parameters.sqlite3");
                }
                SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                    @"CREATE TABLE IF NOT EXISTS Kits ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            kit_title VARCHAR(250),
		                                                    kit_version VARCHAR(250))");
                _kvm = new KitsVM();
                KitsDataGrid.DataContext = _kvm;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // On failure the message is shown and the window closes as soon as it is shown;
                // closed inside its constructor, it could not be shown at all.
                Loaded += (s, e) => Close();
            }
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL literal.
        /// </summary>
        private static string Escape(object value)
        {
            // Doubling single quotes keeps a value inside a '...' SQL literal. A null input
            // returns null, which then interpolates as an empty string.
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Event for the button: add kit (creates a window for kit creation).
        /// </summary>
        private void AddKitBTN_Click(object sender, RoutedEventArgs e)
        {
            CreateKit createKit = new CreateKit();
            createKit.ShowDialog();
            // The list is reloaded without the search text, so any active filter is dropped after
            // adding.
            _kvm.KitsVMUpdate();
        }

        /// <summary>
        /// Event for the button: change mode of the AVCAD Database Manager.
        /// </summary>
        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mbr = MessageBox.Show("Do you want to change mode of the AVCAD Database Manager?",
                "Information", MessageBoxButton.YesNo);
            if (mbr == MessageBoxResult.Yes)
            {
                SelectUser selectUser = new SelectUser();
                // This window closes before the mode selector is shown modally.
                this.Close();
                selectUser.ShowDialog();
            }
        }

        /// <summary>
        /// Event for the textbox: search the kits depend on the text.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty search text reloads the full list. Any other text goes to the filtered
            // overload.
            if (SearchTextBox.Text == "")
            {
                _kvm.KitsVMUpdate();
            }
            else
            {
                _kvm.KitsVMUpdate(SearchTextBox.Text);
            }
        }

        /// <summary>
        /// Event for the context menu: edit selected kit.
        /// </summary>
        private void EditKitClick(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when no row is selected. The editor then receives null.
            Kit selectedKit = KitsDataGrid.SelectedItem as Kit;
            KitItems kitItems = new KitItems(selectedKit);
            kitItems.ShowDialog();
        }

        /// <summary>
        /// Event for the context menu: clone selected kit.
        /// </summary>
        private void CloneKitClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Kit selectedKit = KitsDataGrid.SelectedItem as Kit;
                CreateKit createKit = new CreateKit(selectedKit);
                createKit.ShowDialog();
                // CreateKit is expected to insert the new Kits row itself. Only that row's devices
                // and additional items are copied here.
                if (createKit.DialogResult == true)
                {
                    string kitTitle = createKit.ReturnKitTitle();
                    string kitVersion = createKit.ReturnKitVersion();
                    // These CREATE statements make the SELECTs below work on a database where
                    // these tables were never created.
                    SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                    @"CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                        kit_id VARCHAR(250),
		                                                manufacturer VARCHAR(250),
                                                        model VARCHAR(250),
                                                        quantity VARCHAR(250))");
                    SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                        @"CREATE TABLE IF NOT EXISTS KitsAdditional ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                        kit_id VARCHAR(250),
		                                                description VARCHAR(250),
                                                        quantity VARCHAR(250))");
                    // The new kit is found by its title and version, each matched on its own, so
                    // title "Room A", version "2" is not taken for title "Room", version "A 2".
                    string lastKitID;
                    using (SQLiteConnection con = new SQLiteConnection($@"Data Source={_addressOfBases}\Parameters.sqlite3"))
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT id FROM Kits WHERE kit_title = @title AND kit_version = @version", con))
                    {
                        con.Open();
                        cmd.Parameters.AddWithValue("@title", kitTitle);
                        cmd.Parameters.AddWithValue("@version", kitVersion);
                        lastKitID = Convert.ToString(cmd.ExecuteScalar());
                    }
                   
                    // The items are read by the source kit's ID and re-inserted under lastKitID.
                    // kit_id is stored as text in both tables.
                    List<KitDevice> kitDevices = SoftDatabase.ReturnKitsDevices($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"SELECT * FROM KitsDevices WHERE kit_id='{selectedKit.ID}'");
                    List<KitAdditional> kitAdditional = SoftDatabase.ReturnKitsAdditional($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"SELECT * FROM KitsAdditional WHERE kit_id='{selectedKit.ID}'");
                    foreach (KitDevice kd in kitDevices)
                    {
                        SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"INSERT INTO KitsDevices(manufacturer,model,quantity,kit_id) VALUES('{Escape(kd.Manufacturer)}','{Escape(kd.Model)}','{Escape(kd.Quantity)}','{Escape(lastKitID)}');");
                    }
                    foreach (KitAdditional kad in kitAdditional)
                    {
                        SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"INSERT INTO KitsAdditional(description,quantity,kit_id) VALUES('{Escape(kad.Description)}','{Escape(kad.Quantity)}','{Escape(lastKitID)}');");
                    }
                    // The refresh keeps the current search filter, the same way the TextChanged
                    // handler does.
                    if (SearchTextBox.Text == "")
                    {
                        _kvm.KitsVMUpdate();
                    }
                    else
                    {
                        _kvm.KitsVMUpdate(SearchTextBox.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Event for the context menu: delete selected kit.
        /// </summary>
        private void DeleteKitClick(object sender, RoutedEventArgs e)
        {
            Kit selectedKit = KitsDataGrid.SelectedItem as Kit;
            try
            {
                // selectedKit is read inside the try, so an empty selection raises a
                // NullReferenceException here, and the catch shows that message.
                MessageBoxResult mbr = MessageBox.Show($"Do you want to delete this kit {selectedKit.KitTitle} {selectedKit.KitVersion}?", "Information", MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.Yes)
                {
                    SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                        @"CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                        kit_id VARCHAR(250),
		                                                manufacturer VARCHAR(250),
                                                        model VARCHAR(250),
                                                        quantity VARCHAR(250))");
                    SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                        @"CREATE TABLE IF NOT EXISTS KitsAdditional ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                        kit_id VARCHAR(250),
		                                                description VARCHAR(250),
                                                        quantity VARCHAR(250))");
                    List<KitDevice> kitDevices = SoftDatabase.ReturnKitsDevices($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"SELECT * FROM KitsDevices WHERE kit_id='{selectedKit.ID}'");
                    List<KitAdditional> kitAdditional = SoftDatabase.ReturnKitsAdditional($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"SELECT * FROM KitsAdditional WHERE kit_id='{selectedKit.ID}'");
                    // The child rows are deleted one by one by their own ID, before the parent
                    // Kits row. There is no transaction, so a failure partway leaves partial
                    // deletes behind.
                    foreach (KitDevice kd in kitDevices)
                    {
                        SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"DELETE FROM KitsDevices WHERE id='{kd.ID}'");
                    }
                    foreach (KitAdditional kad in kitAdditional)
                    {
                        SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3", $"DELETE FROM KitsAdditional WHERE id='{kad.ID}'");
                    }
                    SoftDatabase.RunQuery($@"Data Source={_addressOfBases}\Parameters.sqlite3",
                            $"DELETE FROM Kits WHERE id='{selectedKit.ID}'");
                    if (SearchTextBox.Text == "")
                    {
                        _kvm.KitsVMUpdate();
                    }
                    else
                    {
                        _kvm.KitsVMUpdate(SearchTextBox.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Event for the button: synchronization parameters.
        /// </summary>
        private void ParametersImportBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The shared copy is replaced entirely: an existing file is overwritten, so it stays
                // as it was when the copy fails, and the error is shown.
                if (!File.Exists(@"C:\Users\Public\SharedLibrary\Parameters.sqlite3"))
                {
                    File.Copy(_addressOfBases + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3");
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
                else
                {
                    File.Copy(_addressOfBases + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3", true);
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
