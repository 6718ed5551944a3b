/*
 * Manages a folder of SQLite device libraries, each stored as a file with an .xml extension,
 * through three cascading list boxes: bases (files), their category tables, and the device models
 * in the selected table. Static fields such as Database, Table and Device hold the current
 * selection; each selection handler sets them, and most later handlers and queries read them
 * instead of the list boxes. Every category table carries insert, update and delete triggers that
 * copy its rows into the base's Full_Table, and device details for drawing and editing are read
 * back from that table. A device selection draws its block on a canvas and loads its values from a
 * separate Parameters.sqlite3 file, while other handlers add, rename, move or remove items, copy
 * bases to a shared public folder, and merge databases downloaded from remote servers. The
 * updateListboxes flag stops the base and table handlers from rebuilding the lists while
 * search-everywhere mode rebinds the device list.
 */
using ElmeDor.Additional;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ElmeDor;
using ElmeDor.Classes;
using ElmeDor.Merging;
using ElmeDor.GUI;
using ElmeDor.UserControls;
using ElmeDor.SQLite;
using ElmeDor.API;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using SpreadsheetLight;
using System.Threading.Tasks;
using BELDAVIO;
using static System.Net.Mime.MediaTypeNames;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using DocumentFormat.OpenXml.Presentation;
using WK.Libraries.BetterFolderBrowserNS;

namespace ZenvaVan
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Name of the selected base file without its extension; queries also use it as the
        /// Manufacturer value, so rows are matched by base name plus model. Being static, it is
        /// shared by every instance of the window.
        /// </summary>
        private static string Database;
        /// <summary>
        /// Name of the selected category table, taken from column 0 of the selected DataRowView in
        /// Listbox_Tables.
        /// </summary>
        private static string Table;
        /// <summary>
        /// Model of the selected device; ParametersLoad and SaveParametersBTN_Click key parameter
        /// rows by this value together with Database.
        /// </summary>
        private static string Device;
        /// <summary>
        /// Scratch holder for the DataRowView last cast from a list box's SelectedValue; handlers
        /// overwrite it freely.
        /// </summary>
        private static DataRowView DT;
        private static string Description_Of_Device;
        /// <summary>
        /// ShortName through Hard_Options are filled only by Get_All_Info_About_Device, from one
        /// query result split on '?'.
        /// </summary>
        private static string ShortName;
        private static string ShortModel;
        private static string Sysname;
        private static string INs;
        private static string OUTs;
        private static string Power;
        private static string Options;
        private static string Hard_Options;
        private static string Block_Form;
        /// <summary>
        /// Built as base name plus model plus "_1"; for example, base "ABC" and model "X1" give
        /// "ABCX1_1".
        /// </summary>
        private static string Fullname;
        /// <summary>
        /// Folder that holds every base file and Parameters.sqlite3. It is set at start-up or from
        /// the folder dialog and saved to settings.
        /// </summary>
        private static string _addressOfBases;
        private static double mmToInchValue = 0.039370078740157;
        /// <summary>
        /// Progress window created on the UI thread inside SyncAllDatabases and updated through
        /// worker_ProgressChanged.
        /// </summary>
        ElmeDor.GUI.ProgressBarWindow pbw = null;
        /// <summary>
        /// Search-everywhere results, in the same order as the rows bound to Listbox_Devices, so a
        /// selected index maps straight to its manufacturer, table and model.
        /// </summary>
        private List<Item> _searchEverywhere = new List<Item>();
        /// <summary>
        /// Model strings matching _searchEverywhere entry for entry; it becomes the one-column view
        /// bound to the device list.
        /// </summary>
        private List<string> models = new List<string>();
        /// <summary>
        /// While false, the base and table selection handlers do nothing, so programmatic selection
        /// changes do not reload the lists.
        /// </summary>
        private bool updateListboxes = true;
        /// <summary>
        /// Makes sure a database folder is known, then lists its bases and selects the first base,
        /// table and device in turn. When no folder can be found or chosen, it returns before
        /// InitializeComponent and the window's controls are never created.
        /// </summary>
        public MainWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The shared library folder is the destination of the import and sync handlers, so it
            // must exist before any copy into it.
            if (!Directory.Exists("C:\\Users\\Public\\SharedLibrary"))
            {
                Directory.CreateDirectory("C:\\Users\\Public\\SharedLibrary");
            }
            // Runs only while the saved path still holds its default literal; it seeds a Databases
            // folder under the local application-data folder from resource files beside the
            // program.
            if (ElmeDor.Properties.Settings.Default.PathToDatabases == "C:\\\\")
            {
                string defaultfolderpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AVCAD", "Databases");
                // Where the resources are not found, no folder is made, so a later start can still
                // fill it; the setting follows the folder whenever it exists.
                if (!Directory.Exists(defaultfolderpath) && Directory.Exists("..\\..\\Database\\Databases Resources"))
                {
                    // Each listed file must exist in the resources folder. File.Copy throws
                    // otherwise, and since nothing here catches it, the exception leaves the
                    // constructor.
                    Directory.CreateDirectory(defaultfolderpath);
                    File.Copy("..\\..\\Database\\Databases Resources\\AJA.xml", Path.Combine(defaultfolderpath, "AJA.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Biamp.xml", Path.Combine(defaultfolderpath, "Biamp.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\BlackmagicDesign.xml", Path.Combine(defaultfolderpath, "BlackmagicDesign.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Bosch.xml", Path.Combine(defaultfolderpath, "Bosch.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Crestron.xml", Path.Combine(defaultfolderpath, "Crestron.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Extron.xml", Path.Combine(defaultfolderpath, "Extron.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Gefen.xml", Path.Combine(defaultfolderpath, "Gefen.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\GrassValley.xml", Path.Combine(defaultfolderpath, "GrassValley.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Kramer.xml", Path.Combine(defaultfolderpath, "Kramer.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Qlogic.xml", Path.Combine(defaultfolderpath, "Qlogic.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\QSC.xml", Path.Combine(defaultfolderpath, "QSC.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Samsung.xml", Path.Combine(defaultfolderpath, "Samsung.xml"));
                    File.Copy("..\\..\\Database\\Databases Resources\\Sennheiser.xml", Path.Combine(defaultfolderpath, "Sennheiser.xml"));
                }
                if (Directory.Exists(defaultfolderpath))
                {
                    ElmeDor.Properties.Settings.Default.PathToDatabases = defaultfolderpath;
                    ElmeDor.Properties.Settings.Default.Save();
                }
            }

            _addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;
            // An empty path, the default literal or a missing folder all lead to the folder
            // dialog; the chosen path is saved before anything is read from it.
            if (_addressOfBases == "" || _addressOfBases == "C:\\\\" || !Directory.Exists(_addressOfBases))
            {
                BetterFolderBrowser browser = new BetterFolderBrowser();
                if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ElmeDor.Properties.Settings.Default.PathToDatabases = browser.SelectedPath;
                    ElmeDor.Properties.Settings.Default.Save();
                    _addressOfBases = browser.SelectedPath;
                }
                else
                {
                    // Cancelling leaves the constructor before the XAML content is built, so every
                    // control field stays null.
                    return;
                }
            }

            // Creates the folder when absent, reporting a failure in a message box instead of
            // throwing.
            CheckFolderExist(_addressOfBases);
            // Files matching ._*.xml are deleted before listing, so they never appear as bases.
            CheckFolderForFalseStart(_addressOfBases);
            InitializeComponent();
            // Both add buttons stay disabled until a selection handler finds a base or a table to
            // add to.
            Button_Tables_Add.IsEnabled = false;
            Button_Devices_Add.IsEnabled = false;
            // The title joins the version, the database folder and a fixed mode label.
            MW.Title = ElmeDor.Additional.StaticProperties.Version + _addressOfBases + "                    Mode: Device edit";


            //Sorted by name
            List<string> files = Directory.GetFiles(_addressOfBases, "*.xml")
                              .ToList()
                              .OrderBy(x => x)
                              .ToList();

            // Each base is listed by file name without extension, and that is the form Database
            // later takes.
            foreach (string file in files)
            {
                Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(file));
            }

            // Picks the first base when none is selected and loads its tables; the next two blocks
            // repeat this one level down for tables and devices.
            if (Listbox_Base.Items.Count != 0)
            {
                if (Listbox_Base.SelectedIndex == -1) Listbox_Base.SelectedIndex = 0;
                // Base items are plain strings, so SelectedValue is the name itself.
                Database = Listbox_Base.SelectedValue.ToString();
                FillDataComboBases(Database, Listbox_Tables);
            }
            if (Listbox_Tables.Items.Count != 0)
            {
                if (Listbox_Tables.SelectedIndex == -1) Listbox_Tables.SelectedIndex = 0;
                // Table items are rows of a DataView, so SelectedValue is a DataRowView whose
                // column 0 holds the table name.
                DT = (DataRowView)Listbox_Tables.SelectedValue;
                Table = DT[0].ToString();
                FillDataComboTables(Database, Table, Listbox_Devices);
            }
            if (Listbox_Devices.Items.Count != 0)
            {
                if (Listbox_Devices.SelectedIndex == -1) Listbox_Devices.SelectedIndex = 0;
                // Device rows come from FillDataComboTables, whose only column is the model.
                DT = (DataRowView)Listbox_Devices.SelectedValue;
                Device = DT[0].ToString();
                // The description is found by Manufacturer = base name and Model = device; when no
                // row matches it comes back empty.
                Description_Of_Device = GetDescriptionOfDevice(Database, Table, Device);
                Textbox_Description.Text = Description_Of_Device;
            }

        }


        /// <summary>
        /// Binds LB to the category tables of the named base, sorted by name, leaving out
        /// sqlite_sequence, Options, Options_Hard and Full_Table. Items are DataRowView rows with a
        /// single "name" column. Tables named Options_Backup, OptionsHard_Backup or Parameters are
        /// not excluded here. On failure the message is shown and LB keeps its earlier content.
        /// </summary>
        private void FillDataComboBases(string Database, ListBox LB)
        {

            try
            {
                // The data source is the folder plus base name plus ".xml"; for example, folder
                // D:\Db and base ABC give D:\Db\ABC.xml, opened as an SQLite 3 file.
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteDataAdapter sda = new SQLiteDataAdapter("SELECT name" +
                " FROM sqlite_master" +
                " WHERE type='table'" +
                     " AND name IS NOT 'sqlite_sequence' AND name IS NOT 'Options' AND name IS NOT 'Options_Hard' AND name IS NOT 'Full_Table' ORDER BY name", connect))
                    {
                        DataSet ds = new DataSet();
                        sda.Fill(ds);
                        LB.DisplayMemberPath = "name";
                        // Binding to DefaultView, not to the DataSet, is what makes each item a
                        // DataRowView.
                        LB.ItemsSource = ds.Tables[0].DefaultView;
                    }

                    connect.Close();
                }
            }

            catch (Exception exc)
            {

                MessageBox.Show(exc.Message);

            }
        }

        /// <summary>
        /// On a base change, reloads the table list and selects its first table, then sets the
        /// add-table button by whether any base is listed.
        /// </summary>
        private void Listbox_Base_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (updateListboxes)
            {
                // Unchecking before clearing the text means the text-change handler, should it
                // run, filters the current table instead of searching everywhere.
                if (SearchEverywhereCheckBox.IsChecked.GetValueOrDefault())
                {
                    SearchEverywhereCheckBox.IsChecked = false;
                    TextBox_Find_Device.Text = string.Empty;
                }
                try
                {
                    if (Listbox_Base.Items.Count != 0)
                    {
                        // The selection can be empty after the manufacturer filter rebuilt the
                        // list, so the first base is chosen again before reading it.
                        if (Listbox_Base.SelectedIndex == -1) Listbox_Base.SelectedIndex = 0;
                        Database = Listbox_Base.SelectedValue.ToString();
                        FillDataComboBases(Database, Listbox_Tables);
                        // Selecting the first table triggers the device list to follow.
                        if (Listbox_Tables.SelectedIndex == -1) Listbox_Tables.SelectedIndex = 0;
                    }


                    // Only an empty list disables adding tables; Items.Count cannot be negative.
                    if (Listbox_Base.Items.Count == -1 || Listbox_Base.Items.Count == 0)
                    {
                        Button_Tables_Add.IsEnabled = false;
                    }
                    else
                    {
                        Button_Tables_Add.IsEnabled = true;
                    }
                }
                catch (Exception exc)
                {

                    MessageBox.Show(exc.Message);

                }
            }
        }

        /// <summary>
        /// Binds LB to the models of one category table, sorted, with the column aliased
        /// FullDevice. It does not catch errors, so a missing table reaches the caller's handler.
        /// </summary>
        private void FillDataComboTables(string Database, string Table, ListBox LB)
        {

            using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                // SQLite reads a single-quoted name in the FROM position as a table name, so names
                // with spaces work here.
                using (SQLiteDataAdapter sda = new SQLiteDataAdapter("select Model as FullDevice from '" + Table + "' ORDER BY Model", connect))
                {
                    DataSet ds = new DataSet();
                    sda.Fill(ds);
                    LB.DisplayMemberPath = "FullDevice";
                    LB.ItemsSource = ds.Tables[0].DefaultView;
                }
                connect.Close();
            }
        }
        /// <summary>
        /// Clears LB; an empty string enumerates to no items.
        /// </summary>
        private void FillDataComboTables(ListBox LB)
        {
            LB.ItemsSource = "";
        }

        /// <summary>
        /// On a table change, loads that table's devices; when no table exists, it clears the
        /// devices, the drawing and the description. It then sets the add-device button.
        /// </summary>
        private void Listbox_Tables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (updateListboxes)
            {
                // Clearing the filter text can re-run the device filter and move the table
                // selection, so the selected table is saved first and put back afterwards.
                if (SearchEverywhereCheckBox.IsChecked.GetValueOrDefault())
                {
                    SearchEverywhereCheckBox.IsChecked = false;
                    var selectedItem = Listbox_Tables.SelectedItem;
                    TextBox_Find_Device.Text = string.Empty;
                    Listbox_Tables.SelectedItem = selectedItem;
                }
                try
                {
                    if (Listbox_Tables.Items.Count != 0)
                    {
                        if (Listbox_Tables.SelectedIndex == -1) Listbox_Tables.SelectedIndex = 0;
                        DT = (DataRowView)Listbox_Tables.SelectedValue;
                        Table = DT[0].ToString();
                        FillDataComboTables(Database, Table, Listbox_Devices);
                    }
                    else
                    {
                        // With no tables left, nothing remains to show, so the old device's
                        // drawing and text are removed.
                        FillDataComboTables(Listbox_Devices);
                        Block_Canvas.Children.Clear();
                        Textbox_Description.Text = "";
                    }

                    // Devices can only be added into a table, so the button follows whether any
                    // table exists.
                    if (Listbox_Tables.Items.Count == -1 || Listbox_Tables.Items.Count == 0)
                    {
                        Button_Devices_Add.IsEnabled = false;
                    }
                    else
                    {
                        Button_Devices_Add.IsEnabled = true;
                    }
                }
                catch (Exception exc)
                {

                    MessageBox.Show(exc.Message);

                }
            }
        }

        /// <summary>
        /// Returns the Options_Hard text of one device, found by base name and model. When no row
        /// matches, ExecuteScalar returns null and ToString throws; that case and any other failure
        /// return "No", so the radio buttons fall back to No.
        /// </summary>
        private string GetHOOfDevice(string Database, string Table, string Device)
        {
            try
            {
                string HOdevice;
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "select Options_Hard  from '" + Table + "'" +
                            " WHERE Manufacturer =  @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        // Manufacturer is matched against the base name; rows stored under another
                        // manufacturer value are not found.
                        oCmd.Parameters.AddWithValue("@manufacturer", Database);
                        oCmd.Parameters.AddWithValue("@model", Device);
                        HOdevice = oCmd.ExecuteScalar().ToString();
                    }
                    connect.Close();
                }
                return HOdevice;
            }
            catch (Exception)
            {
                return "No";
            }
        }

        /// <summary>
        /// Same lookup as GetHOOfDevice for the Options column, with "No" on a missing row or any
        /// error.
        /// </summary>
        private string GetSOOfDevice(string Database, string Table, string Device)
        {
            try
            {
                string SOdevice;
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "select Options  from '" + Table + "'" +
                            " WHERE Manufacturer =  @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@manufacturer", Database);
                        oCmd.Parameters.AddWithValue("@model", Device);
                        SOdevice = oCmd.ExecuteScalar().ToString();
                    }
                    connect.Close();
                }
                return SOdevice;
            }
            catch (Exception)
            {
                return "No";
            }
        }

        /// <summary>
        /// Same lookup for the Comment column; a missing row or any error gives an empty
        /// description.
        /// </summary>
        private string GetDescriptionOfDevice(string Database, string Table, string Device)
        {
            try
            {
                string Comment;
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "select Comment  from '" + Table + "'" +
                            " WHERE Manufacturer =  @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@manufacturer", Database);
                        oCmd.Parameters.AddWithValue("@model", Device);
                        Comment = oCmd.ExecuteScalar().ToString();
                    }
                    connect.Close();
                }
                return Comment;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Shows the selected device. In normal mode it reads from the current base and table; in
        /// search-everywhere mode it looks the row up in _searchEverywhere. Both draw the block,
        /// set the option radio buttons, and end by reloading parameters.
        /// </summary>
        private void Listbox_Devices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Search mode applies only while the box is checked and the filter has text; an
                // empty filter behaves like normal mode.
                if (SearchEverywhereCheckBox.IsChecked == false || TextBox_Find_Device.Text == "")
                {
                    if (Listbox_Devices.Items.Count != 0)
                    {
                        // A rebind can leave nothing selected, so the first device is chosen.
                        if (Listbox_Devices.SelectedIndex == -1) Listbox_Devices.SelectedIndex = 0;
                        DT = (DataRowView)Listbox_Devices.SelectedValue;
                        Device = DT[0].ToString();
                        Description_Of_Device = GetDescriptionOfDevice(Database, Table, Device);
                        Textbox_Description.Text = Description_Of_Device;
                        // The base and table are read again from the list boxes, so Table follows
                        // what is visible.
                        string Listbox_Base_Name = getBaseName();
                        DataRowView DT_Table = getTableName();
                        Table = DT_Table[0].ToString();
                        DataRowView Model_Name = getDeviceName();
                        string selectedItem = Model_Name[0].ToString();
                        string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                        // Details are read from Full_Table, not from the category table, so the
                        // drawing depends on the triggers keeping Full_Table in step.
                        Device dv = SQLiteMethods.GetDeviceInfo(Listbox_Base_Name, "Full_Table", selectedItem, selectedItem, connection);
                        // Connector lists are parsed from the INs and OUTs strings and passed with
                        // the device to the canvas drawing.
                        List<Connector> INs = BlockCalculations.GetConnectors(dv.INs, new List<string>());
                        List<Connector> OUTs = BlockCalculations.GetConnectors(dv.OUTs, new List<string>());
                        CanvasClass.CanvasDraw(dv, INs, OUTs, Block_Canvas, new List<string>());
                        string HO = GetHOOfDevice(Database, Table, Device);
                        string SO = GetSOOfDevice(Database, Table, Device);
                        // Only the exact text "Yes" checks the Yes button; anything else,
                        // including the "No" fallback, checks No.
                        if (HO == "Yes")
                        {
                            Rbtn_HO_yes.IsChecked = true;
                        }
                        else
                        {
                            Rbtn_HO_no.IsChecked = true;
                        }
                        if (SO == "Yes")
                        {
                            Rbtn_SO_yes.IsChecked = true;
                        }
                        else
                        {
                            Rbtn_SO_no.IsChecked = true;
                        }
                    }
                }
                else
                {
                    // Selecting the found table below would otherwise reload the device list
                    // through Listbox_Tables_SelectionChanged and lose the search results.
                    updateListboxes = false;
                    if (Listbox_Devices.SelectedValue is DataRowView SelectedD)
                    {
                        if (Listbox_Devices.SelectedIndex == -1)
                        {
                            updateListboxes = true;
                            return;
                        }

                        // Row i of the bound view was built from entry i of _searchEverywhere,
                        // which gives the base, table and model directly.
                        var currentItem = _searchEverywhere[Listbox_Devices.SelectedIndex];
                        string selectedItem = SelectedD[0].ToString();
                        string listbox_Base_Name = currentItem.Manufacturer;
                        Device = currentItem.Model;
                        // Moving the table selection to the found table lets later handlers that
                        // read the list boxes act on the right table.
                        foreach (DataRowView item in Listbox_Tables.Items)
                        {
                            if (item[0].ToString() == currentItem.Table)
                            {
                                Listbox_Tables.SelectedItem = item;
                                break;
                            }
                        }
                        string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, listbox_Base_Name);
                        // Reads from the table the model was found in, or Full_Table when
                        // GetModelsFromAllDatabases found none.
                        Device dv = SQLiteMethods.GetDeviceInfo(listbox_Base_Name, currentItem.Table, listbox_Base_Name, selectedItem, connection);
                        Textbox_Description.Text = dv.Comment;
                        List<Connector> INs = BlockCalculations.GetConnectors(dv.INs, new List<string>());
                        List<Connector> OUTs = BlockCalculations.GetConnectors(dv.OUTs, new List<string>());
                        CanvasClass.CanvasDraw(dv, INs, OUTs, Block_Canvas, new List<string>());
                        string HO = GetHOOfDevice(listbox_Base_Name, currentItem.Table, Device);
                        string SO = GetSOOfDevice(listbox_Base_Name, currentItem.Table, Device);
                        if (HO == "Yes")
                        {
                            Rbtn_HO_yes.IsChecked = true;
                        }
                        else
                        {
                            Rbtn_HO_no.IsChecked = true;
                        }

                        if (SO == "Yes")
                        {
                            Rbtn_SO_yes.IsChecked = true;
                        }
                        else
                        {
                            Rbtn_SO_no.IsChecked = true;
                        }
                    }
                    else
                    {
                        // No row is selected after a rebind, so the flag is restored and nothing
                        // is drawn.
                        updateListboxes = true;
                        return;
                    }
                    updateListboxes = true;
                }
            }
            catch (Exception exc)
            {

                MessageBox.Show(exc.Message);
                updateListboxes = true;
            }
            // Runs after both branches and after a caught error, using whatever Database and
            // Device now hold.
            ParametersLoad();
        }

        /// <summary>
        /// Rebuilds the parameter editor with one row for every name in the Parameters table, each
        /// showing this device's stored value or "0". Each row is 30 px tall, with 30 px extra at
        /// the end and a floor of 642. For example, 5 parameters give 180, raised to 642, while 25
        /// give 780. Any failure is swallowed, which can leave the canvas empty or partly filled.
        /// </summary>
        private void ParametersLoad()
        {
            try
            {
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;
                // The Devices table is created when absent, so the lookup below works on a
                // parameters file that has only a Parameters table.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
                // Single quotes are doubled because the names are placed inside SQL string
                // literals; for example, O'Neil becomes O''Neil.
                List<Parameter> allParameters = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", string.Format("SELECT * FROM Devices WHERE manufacturer='{0}' AND model='{1}'", Database.Replace("'", "''"), Device.Replace("'", "''")));
                List<string> parameters = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                int counter = 0;
                foreach (string item in parameters)
                {
                    MainCanvas.Height += 30;
                    ParameterValueSmall pvs = new ParameterValueSmall(item, FindValue(item, allParameters));
                    MainCanvas.Children.Add(pvs);
                    Canvas.SetLeft(pvs, 20);
                    // Rows stack from the top: the third parameter, counter 2, sits at y = 60.
                    Canvas.SetTop(pvs, counter * 30);
                    counter++;
                }
                MainCanvas.Height += 30;
                // The height never drops below 642, even with few parameters.
                if (MainCanvas.Height < 642)
                {
                    MainCanvas.Height = 642;
                }

                MainCanvas.UpdateLayout();
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Same layout as ParametersLoad(), but keyed by the given device's Manufacturer and Model
        /// instead of the Database and Device fields.
        /// </summary>
        private void ParametersLoad(Device dv)
        {

            try
            {
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
                List<Parameter> allParameters = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", string.Format("SELECT * FROM Devices WHERE manufacturer='{0}' AND model='{1}'", dv.Manufacturer.Replace("'", "''"), dv.Model.Replace("'", "''")));
                List<string> parameters = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                int counter = 0;
                foreach (string item in parameters)
                {
                    MainCanvas.Height += 30;
                    ParameterValueSmall pvs = new ParameterValueSmall(item, FindValue(item, allParameters));
                    MainCanvas.Children.Add(pvs);
                    Canvas.SetLeft(pvs, 20);
                    Canvas.SetTop(pvs, counter * 30);
                    counter++;
                }
                MainCanvas.Height += 30;
                if (MainCanvas.Height < 642)
                {
                    MainCanvas.Height = 642;
                }

                MainCanvas.UpdateLayout();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the Value of the first Parameter whose ParameterForeign equals the given name,
        /// or "0" when there is none. For example, a name with no stored entry shows 0 in the
        /// editor.
        /// </summary>
        private string FindValue(string parameter, List<Parameter> parameters)
        {
            string value = "0";
            Parameter pr = null;
            if (parameters.Count > 0)
            {
                List<Parameter> prs = parameters.Where(x => x.ParameterForeign == parameter).ToList();
                if (prs.Count > 0)
                {
                    pr = prs.First();
                }
            }
            if (pr != null)
            {
                value = pr.Value;
            }

            return value;
        }
        /// <summary>
        /// Reads nine columns of one device as a single string joined with '?' and splits it into
        /// the static fields. A column that contains '?' shifts every later field. A NULL column
        /// makes the whole concatenation NULL, which gives one empty part, so indexing the second
        /// part throws and the caught message is shown.
        /// </summary>
        private void Get_All_Info_About_Device(string Database, string Table, string Device)
        {
            try
            {
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand command = connect.CreateCommand())
                    {
                        command.CommandText = "SELECT Manuf" + " || " + "'?'" + " || " + "Mod" + " || " + "'?'" + " || " + "Sysname" + " || " + "'?'" + " || " + "INs" + " || " + "'?'" + " || " + "OUTs" + " || " + "'?'" + " || " + "Power" + " || " + "'?'" + " || " + "Options" + " || " + "'?'" + " || " + "Type" + " || " + "'?'" + " || " + "Options_Hard" +
                            " FROM '" + Table + "'" +
                            " WHERE Manufacturer = " +
                            " @manufacturer" +
                            " AND Model = @model";
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@manufacturer", Database);
                        command.Parameters.AddWithValue("@model", Device);
                        // Index order here must match the concatenation order above: Manuf, Mod,
                        // Sysname, INs, OUTs, Power, Options, Type, then Options_Hard.
                        string deviceInfo = command.ExecuteScalar().ToString();
                        // Runs the same SELECT a second time; its result is not used.
                        command.ExecuteNonQuery();
                        var splitted = deviceInfo.Split('?');
                        ShortName = splitted[0];
                        ShortModel = splitted[1];
                        Sysname = splitted[2];
                        INs = splitted[3];
                        OUTs = splitted[4];
                        Power = splitted[5];
                        Options = splitted[6];
                        Block_Form = splitted[7];
                        Hard_Options = splitted[8];
                        // The suffix is fixed; for example, base "ABC" and device "X1" give
                        // "ABCX1_1".
                        Fullname = Database + Device + "_1";
                    }

                    connect.Close();
                }
            }
            catch (Exception exc)
            {

                MessageBox.Show(exc.Message);

            }
        }

        /// <summary>
        /// Counts list items equal to the name, ignoring case; any result above zero means taken.
        /// Only the items now listed are checked, so a base hidden by the manufacturer filter is
        /// not counted.
        /// </summary>
        private int CheckIfBaseExists(string Database, ListBox LB)
        {
            int result = 0;
            for (int i = 0; i < LB.Items.Count; i++)
            {
                if (Database.Equals(LB.Items[i].ToString(), StringComparison.InvariantCultureIgnoreCase))
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Asks for a name, rejects names already listed, then creates the file with its three
        /// bookkeeping tables and adds the name to the list.
        /// </summary>
        private void Button_Bases_Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EnterTheName etn = new EnterTheName("Enter the database name");
                etn.ShowDialog();
                // Closing or cancelling the dialog leaves the DialogResult not true, and nothing
                // is created.
                if (!etn.DialogResult.GetValueOrDefault())
                {
                    return;
                }
                string link = etn.ReturnValue();

                // For example, "abc" is refused when "ABC" is listed, because the comparison
                // ignores case.
                int result = CheckIfBaseExists(link, Listbox_Base);
                if (result > 0)
                {
                    MessageBox.Show("Base " + link + " is already in list of bases");
                    return;
                }
                result = 0;

                // The base file must exist before the connection below opens it to create the
                // tables.
                SQLiteConnection.CreateFile(_addressOfBases + @"\" + link + ".xml");

                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + link + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        // Full_Table collects every category table's rows through the triggers.
                        // Options, Options_Hard and Type default to No, No and Square, and User
                        // defaults to Yes.
                        oCmd.CommandText = "create table IF NOT EXISTS [Full_Table] ([Manufacturer] STRING, [Model] STRING, [Comment] STRING, [Manuf] STRING, [Mod] STRING, [Sysname] STRING, [INs] STRING, [OUTs] STRING, [Width] DOUBLE, [Height] DOUBLE, [Depth] DOUBLE, [Power] DOUBLE, [Options] STRING DEFAULT No,[Options_Hard] STRING DEFAULT No, [Type] STRING DEFAULT Square, [User] STRING Default Yes)";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "create table IF NOT EXISTS [Options] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [OptName] STRING, [Comment] STRING, [Counter_Options] STRING)";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "create table IF NOT EXISTS [Options_Hard] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [Manuf] STRING DEFAULT No, [Mod] STRING DEFAULT No, [OptName] STRING, [INs] STRING, [OUTs] STRING, [Comment] STRING, [Width] DOUBLE DEFAULT 0,[Heigth] DOUBLE DEFAULT 0,[Depth] DOUBLE DEFAULT 0,[Power] DOUBLE DEFAULT 0,[Counter_Options] STRING Default No)";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                    }

                    connect.Close();
                }

                // The name is appended at the end of the list without re-sorting.
                Listbox_Base.Items.Add(link);
            }
            catch (Exception exc)
            {

                MessageBox.Show(exc.Message);

            }
        }

        private void Button_Bases_Remove_Click(object sender, RoutedEventArgs e)
        {
            // With no base selected, for example after the filter cleared it, there is nothing to remove.
            if (Listbox_Base.SelectedItem == null) return;
            string Base_Name = Listbox_Base.SelectedItem.ToString();
            // Nothing is deleted unless the user answers Yes.
            MessageBoxResult response = MessageBox.Show("Do you really want to delete " + Base_Name + " base?", "Information", MessageBoxButton.YesNo);
            if (response == MessageBoxResult.No)
            {
                return;
            }

            try
            {
                if (response == MessageBoxResult.No)
                {
                    return;
                }
                else
                {

                    // File.Delete throws when the file is open elsewhere; the message is shown and
                    // the list is left unchanged.
                    File.Delete(_addressOfBases + @"\" + Base_Name + ".xml");
                    // Items are strings, so the entry is removed by its name.
                    Listbox_Base.Items.Remove(Base_Name);
                    // With no bases left, the table and device lists are unbound so they show no
                    // rows from the deleted file.
                    if (Listbox_Base.Items.Count == 0)
                    {
                        Listbox_Tables.ItemsSource = null;
                        Listbox_Devices.ItemsSource = null;
                    }
                    Listbox_Base.Items.Refresh();
                    Listbox_Tables.Items.Refresh();
                    Base_Name = "";
                }
            }

            catch (Exception exc)
            {

                MessageBox.Show(exc.Message, "Information", MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// Returns how many tables carry the name, ignoring case, so in practice 0 or 1. For
        /// example, "cameras" finds an existing "Cameras". Bookkeeping tables such as Options are
        /// counted too, so those names are refused.
        /// </summary>
        private int CheckIfTableExists(string Database, string Table)
        {
            int result;
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name = @name COLLATE NOCASE";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.Parameters.AddWithValue("@name", Table);
                    result = Convert.ToInt32(oCmd.ExecuteScalar());
                    // Runs the counting query again; the result is ignored.
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
            return result;
        }

        /// <summary>
        /// Creates a category table in the selected base, then its delete, insert and update
        /// triggers that mirror rows into Full_Table, and reloads the table list.
        /// </summary>
        private void Button_Tables_Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no base selected, this throws and the catch shows the message.
                string Base_Name = Listbox_Base.SelectedItem.ToString();

                EnterTheName etn = new EnterTheName("Enter the table name");
                etn.ShowDialog();
                if (!etn.DialogResult.GetValueOrDefault())
                {
                    return;
                }
                string link = etn.ReturnValue();


                // Existence is checked in the file named by Database, which CreateTable and
                // CreateTrigger also open.
                int result = CheckIfTableExists(Database, link);
                if (result > 0)
                {
                    MessageBox.Show("Table " + "'" + link + "'" + " is already in list of tables");
                    return;
                }
                result = 0;

                // Same columns as Full_Table, plus an ID primary key that autoincrements.
                CreateTable(Base_Name, link, "([ID] INTEGER PRIMARY KEY AUTOINCREMENT,[Manufacturer] STRING, [Model] STRING, [Comment] STRING, [Manuf] STRING, [Mod] STRING, [Sysname] STRING, [INs] STRING, [OUTs] STRING, [Width] DOUBLE, [Height] DOUBLE, [Depth] DOUBLE, [Power] DOUBLE, [Options] STRING DEFAULT No,[Options_Hard] STRING DEFAULT No, [Type] STRING DEFAULT Square, [User] STRING DEFAULT Yes)");
                // Deleting a row from the category table removes Full_Table rows with the same
                // model whose User is 'Yes'. Spaces in the table name become underscores in the
                // trigger name; for example, "Video Walls" gives
                // Delete_From_Full_Because_Video_Walls.
                CreateTrigger(Base_Name, "CREATE TRIGGER Delete_From_Full_Because_" + link.Replace(' ', '_') + " AFTER DELETE ON " + "\"" + link + "\"" + " BEGIN     DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';" + "END;");
                // Every inserted row is copied into Full_Table, with every column except ID.
                var command = "CREATE TRIGGER Insert_to_Full_from_" + link.Replace(' ', '_') + "\n" +
            "            AFTER INSERT\n" +
            "            ON '" + link + "'\n" +
            "            BEGIN\n" +
            @"                            INSERT INTO Full_Table (
                               Manufacturer,
                               Model,
                               Comment,
                               Manuf,
                               Mod,
                               Sysname,
                               INs,
                               OUTs,
                               Width,
                               Height,
                               Depth,
                               Power,
                               Options,
                               Options_Hard,
                               Type,
                               User
                           )
                           VALUES (
                               NEW.Manufacturer,
                               NEW.Model,
                               NEW.Comment,
                               NEW.Manuf,
                               NEW.Mod,
                               NEW.Sysname,
                               NEW.INs,
                               NEW.OUTs,
                               NEW.Width,
                               NEW.Height,
                               NEW.Depth,
                               NEW.Power,
                               NEW.Options,
                               NEW.Options_Hard,
                               NEW.Type,
                               NEW.User
                           );
            END;";

                CreateTrigger(Base_Name, command);

                // Full_Table rows are matched by the old model, so changing a model in the table
                // renames it in Full_Table too. This version does not filter on User.
                var Update_Command = "CREATE TRIGGER Update_Full_Because_" + link.Replace(' ', '_') + "\n" +
            "            AFTER UPDATE\n" +
            "            ON '" + link + "'\n" + @"
        BEGIN
            UPDATE Full_Table
            SET Manufacturer = NEW.Manufacturer,
            Model = NEW.Model,
            Comment = NEW.Comment,
            Manuf = NEW.Manuf,
            Mod = NEW.Mod,
            Sysname = NEW.Sysname,
            INs = NEW.INs,
            OUTs = NEW.OUTs,
            Width = NEW.Width,
            Height = NEW.Height,
            Depth = NEW.Depth,
            Power = NEW.Power,
            Options = NEW.Options,
            Options_Hard = NEW.Options_Hard,
            Type = NEW.Type,
            User = NEW.User
             WHERE OLD.Model = Model;
        END;";

                CreateTrigger(Base_Name, Update_Command);

                // The table list is reloaded from Base_Name, so the new table appears in sorted
                // position.
                FillDataComboBases(Base_Name, Listbox_Tables);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Creates the table only when it does not exist yet, so an existing name leaves everything
        /// unchanged. The file opened is the one named by the Database field; BaseName is not read,
        /// so Database must name the target base before the call.
        /// </summary>
        private void CreateTable(string BaseName, string TableName, string Command)
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "create table IF NOT EXISTS [" + TableName + "]" + Command;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Runs one trigger statement against the file named by Database; BaseName is not read.
        /// Creating a trigger whose name exists throws to the caller.
        /// </summary>
        private void CreateTrigger(string BaseName, string Command)
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = Command;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
        }


        /// <summary>
        /// Asks for confirmation, then drops the selected table with its options and triggers, and
        /// reloads the table list.
        /// </summary>
        private void Button_Tables_Remove_Click(object sender, RoutedEventArgs e)
        {
            string Base_Name = Listbox_Base.SelectedItem.ToString();
            DT = (DataRowView)Listbox_Tables.SelectedValue;
            string Table_Name = DT[0].ToString();
            MessageBoxResult response = MessageBox.Show("Do  you really want to delete " + "'" + Table_Name + "'" + " table?", "Information", MessageBoxButton.YesNo);
            if (response == MessageBoxResult.No)
            {
                return;
            }

            DropTable(Base_Name, Table_Name);
            FillDataComboBases(Base_Name, Listbox_Tables);

        }

        /// <summary>
        /// Removes a category table and what depends on it. Options and Options_Hard rows for each
        /// of its models are deleted first, then its rows, which fires the delete trigger and
        /// clears the matching user rows from Full_Table. Its three triggers are dropped next, and
        /// finally the table.
        /// </summary>
        private void DropTable(string BaseName, string TableName)
        {

            // Models are read before the rows are deleted, because the option rows are found by
            // them.
            List<string> models = SQLiteMethods.ReturnList(@"Data Source=" + _addressOfBases + @"\" + BaseName + ".xml;Version=3", $"SELECT Model from '{TableName}'", "Model");
            foreach (string device in models)
            {
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + BaseName + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "DELETE FROM Options WHERE Manufacturer = @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@manufacturer", BaseName);
                        oCmd.Parameters.AddWithValue("@model", device);
                        oCmd.ExecuteNonQuery();

                    }
                    connect.Close();
                }
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + BaseName + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "DELETE FROM Options_Hard WHERE Manufacturer = @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@manufacturer", BaseName);
                        oCmd.Parameters.AddWithValue("@model", device);
                        oCmd.ExecuteNonQuery();

                    }
                    connect.Close();
                }
            }
            // The last block opens the file named by Database, while the option deletes above used
            // BaseName; the two must name the same base.
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    // A trigger that does not exist makes its DROP throw; the catch skips any
                    // remaining trigger drops, and the table is still dropped in finally.
                    try
                    {
                        oCmd.CommandText = "DELETE FROM '" + TableName + "'";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "DROP TRIGGER Delete_From_Full_Because_" + TableName;
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "DROP TRIGGER Insert_to_Full_from_" + TableName;
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "DROP TRIGGER Update_Full_Because_" + TableName;
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                    }

                    catch (Exception)
                    {

                    }

                    finally
                    {
                        // Dropping a table in SQLite also drops any trigger still attached to it,
                        // so triggers skipped above do not survive.
                        oCmd.CommandText = "DROP TABLE '" + TableName + "'";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                    }
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Opens the device editor for the selected base and table, then reloads the device list
        /// and parameters once it closes.
        /// </summary>
        private void Button_Devices_Add_Click(object sender, RoutedEventArgs e)
        {
            string baseName = getBaseName();
            DataRowView Table_Name = getTableName();
            Table = Table_Name[0].ToString();

            CreateDevice cd = new CreateDevice(baseName, Table, _addressOfBases);
            cd.ShowDialog();
            FillDataComboTables(baseName, Table, Listbox_Devices);
            ParametersLoad();
        }

        /// <summary>
        /// Throws a NullReferenceException when no base is selected.
        /// </summary>
        public string getBaseName()
        {
            return Listbox_Base.SelectedValue.ToString();
        }

        /// <summary>
        /// Returns null when no table is selected; callers index the result without checking.
        /// </summary>
        public DataRowView getTableName()
        {
            return (DataRowView)Listbox_Tables.SelectedValue;
        }

        /// <summary>
        /// Returns null when no device is selected; callers index the result without checking.
        /// </summary>
        public DataRowView getDeviceName()
        {
            return (DataRowView)Listbox_Devices.SelectedValue;
        }

        /// <summary>
        /// Creates the folder when absent; a failure is shown in a message box and not thrown.
        /// </summary>
        private void CheckFolderExist(string Path)
        {
            if (!Directory.Exists(Path))
            {
                try
                {
                    Directory.CreateDirectory(Path);
                }
                catch (Exception exc)
                {

                    MessageBox.Show(exc.Message);

                }
            }
        }

        /// <summary>
        /// Deletes every file in the folder, not its subfolders, whose name matches ._*.xml; for
        /// example, "._ABC.xml" is removed while "ABC.xml" stays.
        /// </summary>
        private void CheckFolderForFalseStart(string Path)
        {
            string searchPattern = "._*.xml";
            string[] falseBases = Directory.GetFiles(Path, searchPattern);
            foreach (string _falseBase in falseBases)
            {
                File.Delete(_falseBase);
            }
        }

        /// <summary>
        /// Copies the selected base into the shared folder. When a copy is already there, it
        /// deletes that copy, copies again, and then sets Manufacturer in every table of the new
        /// copy to the base's file name.
        /// </summary>
        private void Button_Base_Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string selectedItem = Listbox_Base.SelectedValue.ToString();
                // A first copy keeps its Manufacturer values as they are; only the overwrite
                // branch rewrites them.
                if (!File.Exists(@"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml"))
                {
                    File.Copy(_addressOfBases + @"\" + selectedItem + ".xml", @"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                    MessageBox.Show("Synchronization of " + selectedItem + " was successful");
                }
                else
                {
                    // The delete comes first because File.Copy without overwrite throws when the
                    // target exists.
                    File.Delete(@"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                    File.Copy(_addressOfBases + @"\" + selectedItem + ".xml", @"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                    string fileTobeUsed = "";
                    string[] sharedFiles = System.IO.Directory.GetFiles(@"C:\\Users\\Public\\SharedLibrary\\");
                    List<string> sharedNames = new List<string>();
                    for (int i = 0; i < sharedFiles.Length; i++)
                    {
                        sharedNames.Add(Path.GetFileNameWithoutExtension(sharedFiles[i]));
                    }
                    // The file name is matched case-insensitively; when several names match, the
                    // last one in the list wins.
                    foreach (string name in sharedNames)
                    {
                        if (selectedItem.ToUpper().Equals(name.ToUpper()))
                        {
                            fileTobeUsed = name;
                        }
                    }
                    using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + @"C:\\Users\\Public\\SharedLibrary\\" + fileTobeUsed + ".xml;Version=3"))
                    {
                        connect.Open();
                        using (SQLiteCommand oCmd = connect.CreateCommand())
                        {
                            // The same parameter is reused for every UPDATE below.
                            oCmd.Parameters.AddWithValue("@manufacturer", fileTobeUsed);
                            DataTable dt = connect.GetSchema("Tables");
                            List<string> tableNames = new List<string>();
                            foreach (DataRow row in dt.Rows)
                            {
                                // Column 2 of the "Tables" schema is the table name.
                                string tableName = (string)row[2];
                                tableNames.Add(tableName);
                            }
                            foreach (string table in tableNames)
                            {
                                if (table != "sqlite_sequence")
                                {
                                    // Every table except sqlite_sequence must have a Manufacturer
                                    // column; otherwise the UPDATE throws and the catch shows the
                                    // message. Updates on category tables also fire their update
                                    // triggers into Full_Table.
                                    oCmd.CommandText = "UPDATE '" + table + "'" + " SET Manufacturer = @manufacturer";
                                    oCmd.CommandType = CommandType.Text;
                                    oCmd.ExecuteNonQuery();
                                }
                            }
                            tableNames.Clear();
                        }
                        connect.Close();
                    }
                    MessageBox.Show("Synchronization of " + selectedItem + " was successful");
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Rebuilds the shared copy of a base from the local one. Every category table in the
        /// shared copy is dropped and every local category table is recreated from the local rows.
        /// The shared Options and Options_Hard are then refilled with a one-time backup of their
        /// earlier rows plus all local rows. Source and Destination are not read. The primary-key
        /// helpers open the file named by the Database field, so the field must equal the Database
        /// argument.
        /// </summary>
        private void SyncDatabases(string Source, string Destination, string Database)
        {
            List<string> trueTablesList = GetTables("Data Source=" + _addressOfBases + @"\" + Database + ".xml");
            List<string> tableToChangeList = GetTables("Data Source=" + @"C:\Users\Public\SharedLibrary" + @"\" + Database + ".xml");
            List<string> tablesToDrop = GetTables("Data Source=" + @"C:\Users\Public\SharedLibrary" + @"\" + Database + ".xml");
            trueTablesList.Remove("Options");
            trueTablesList.Remove("Options_Hard");
            trueTablesList.Remove("Full_Table");
            trueTablesList.Remove("sqlite_sequence");
            tableToChangeList.Remove("Options");
            tableToChangeList.Remove("Options_Hard");
            tableToChangeList.Remove("Full_Table");
            tableToChangeList.Remove("sqlite_sequence");
            tablesToDrop.Remove("Options");
            tablesToDrop.Remove("Options_Hard");
            tablesToDrop.Remove("Full_Table");
            tablesToDrop.Remove("sqlite_sequence");
            // Each shared table is dropped and removed from tablesToDrop, so tablesToDrop ends
            // empty.
            for (int i = 0; i < tableToChangeList.Count(); i++)
            {
                DropTableFromDest(Database, tableToChangeList[i]);
                tablesToDrop.Remove(tableToChangeList[i]);
            }
            // Because tablesToDrop is empty, every local category table is recreated in the shared
            // copy.
            for (int j = 0; j < trueTablesList.Count(); j++)
            {
                if (!tablesToDrop.Contains(trueTablesList[j]))
                {
                    CreateTableFromAnotherDatabase(@"Data Source=C:\Users\Public\SharedLibrary" + @"\" + Database + ".xml", Database, trueTablesList[j]);
                }
            }
            // Stripping the ID primary key lets rows with equal IDs from the backup and from the
            // local base both be inserted later without a uniqueness error.
            RemoveOptionsPrimaryKey();
            List<string> Backup = SoftDatabase.ReturnList("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml", "SELECT name  FROM sqlite_master WHERE type='table'", "name");
            // The backup is made only the first time, so later syncs keep adding the rows saved
            // from the first sync.
            if (!Backup.Contains("Options_Backup"))
            {
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml",
    "create table IF NOT EXISTS [Options_Backup] ([ID] INTEGER, [Manufacturer] STRING, [Model] STRING, [OptName] STRING, [Comment] STRING, [Counter_Options] STRING)");
                RemoveOptionsPrimaryKey();
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml", $"INSERT INTO Options_Backup  SELECT * FROM Options;");
            }
            Backup.Clear();
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    // Options is dropped and recreated so that it holds only the backup rows plus
                    // the local rows.
                    oCmd.CommandText = "DROP TABLE Options";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    // The local base is attached as Source_Options so its Options rows can be read
                    // over the same connection.
                    oCmd.CommandText = "ATTACH DATABASE '" + _addressOfBases + @"\" + Database + ".xml" + "' as 'Source_Options'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "create table IF NOT EXISTS[Options]" +
                    "([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [OptName] STRING, [Comment] STRING, [Counter_Options] STRING)";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    // The table was just recreated with a primary key; it is stripped again before
                    // the two inserts.
                    RemoveOptionsPrimaryKey();
                    oCmd.CommandText = "INSERT INTO Options SELECT * FROM Options_Backup";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "INSERT INTO Options SELECT * FROM Source_Options.Options";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    connect.Close();
                }
            }
            // The same backup, drop and refill steps follow for Options_Hard, through its own
            // backup table.
            RemoveHardOptionsPrimaryKey();
            Backup = SoftDatabase.ReturnList("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml", "SELECT name  FROM sqlite_master WHERE type='table'", "name");
            if (!Backup.Contains("OptionsHard_Backup"))
            {
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml",
    "create table IF NOT EXISTS [OptionsHard_Backup] ([ID] INTEGER, [Manufacturer] STRING, [Model] STRING, [Manuf] STRING, [Mod] STRING, [OptName] STRING, [INs] STRING, [OUTs] STRING,[Comment] STRING, [Width] STRING, [Heigth] STRING,[Depth] STRING, [Power] STRING, [Counter_Options] STRING)");
                RemoveHardOptionsPrimaryKey();
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml", $"INSERT INTO OptionsHard_Backup  SELECT * FROM Options_Hard;");
            }
            Backup.Clear();
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "DROP TABLE Options_Hard";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "ATTACH DATABASE '" + _addressOfBases + @"\" + Database + ".xml" + "' as 'Source_Options'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    // This Options_Hard has no primary key, and its size columns are text.
                    oCmd.CommandText = "create table IF NOT EXISTS [Options_Hard] ([ID] INTEGER, [Manufacturer] STRING, [Model] STRING, [Manuf] STRING, [Mod] STRING, [OptName] STRING, [INs] STRING, [OUTs] STRING,[Comment] STRING, [Width] STRING, [Heigth] STRING,[Depth] STRING, [Power] STRING, [Counter_Options] STRING)";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    RemoveHardOptionsPrimaryKey();
                    oCmd.CommandText = "INSERT INTO Options_Hard SELECT * FROM OptionsHard_Backup";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "INSERT INTO Options_Hard SELECT * FROM Source_Options.Options_Hard";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    connect.Close();
                }
            }
            trueTablesList.Clear();
            tableToChangeList.Clear();
            tablesToDrop.Clear();
        }

        /// <summary>
        /// Rebuilds the shared Options table with the same columns but ID as a plain integer. The
        /// rows are copied to a temporary table, the original is dropped and recreated, the rows
        /// are copied back, and the temporary table is dropped. Foreign-key checks are off while
        /// this runs, and it throws if the temporary table already exists.
        /// </summary>
        private void RemoveOptionsPrimaryKey()
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "PRAGMA foreign_keys = 0";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "CREATE TABLE sqlitestudio_temp_table AS SELECT* FROM Options";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TABLE Options";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = @"CREATE TABLE Options (
                    ID INTEGER,
                    Manufacturer    STRING,
                    Model STRING,
                    OptName         STRING,
                    Comment STRING,
                    Counter_Options STRING
                        ) ";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = @"INSERT INTO Options (
                    ID,
                    Manufacturer,
                    Model,
                    OptName,
                    Comment,
                    Counter_Options
                        )
                    SELECT ID,
                        Manufacturer,
                        Model,
                        OptName,
                        Comment,
                        Counter_Options
                    FROM sqlitestudio_temp_table ";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TABLE sqlitestudio_temp_table";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "PRAGMA foreign_keys = 1";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    connect.Close();
                }
            }
        }

        /// <summary>
        /// Same rebuild for the shared Options_Hard. Rows return through SELECT *, so the 14
        /// columns must line up in order with the new definition.
        /// </summary>
        private void RemoveHardOptionsPrimaryKey()
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "PRAGMA foreign_keys = 0";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "CREATE TABLE sqlitestudio_temp_table AS SELECT* FROM Options_Hard";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TABLE Options_Hard";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "create table IF NOT EXISTS [Options_Hard] ([ID] INTEGER, [Manufacturer] STRING, [Model] STRING, [Manuf] STRING, [Mod] STRING, [OptName] STRING, [INs] STRING, [OUTs] STRING,[Comment] STRING, [Width] STRING, [Heigth] STRING,[Depth] STRING, [Power] STRING, [Counter_Options] STRING)";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = @"INSERT INTO Options_Hard 
                    SELECT *
                    FROM sqlitestudio_temp_table ";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TABLE sqlitestudio_temp_table";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "PRAGMA foreign_keys = 1";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    connect.Close();
                }
            }
        }

        /// <summary>
        /// Empties and drops one table in the shared copy of the base. Emptying it fires its delete
        /// trigger on the shared Full_Table. Trigger drops that fail are ignored, and the DROP
        /// TABLE runs either way.
        /// </summary>
        private void DropTableFromDest(string Database, string TableName)
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "DELETE FROM '" + TableName + "'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();

                    try
                    {
                        oCmd.CommandText = "DROP TRIGGER Delete_From_Full_Because_" + TableName;
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "DROP TRIGGER Insert_to_Full_from_" + TableName;
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = "DROP TRIGGER Update_Full_Because_" + TableName;
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {

                    }

                    oCmd.CommandText = "DROP TABLE '" + TableName + "'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Same as DropTableFromDest without the catch: a missing trigger throws, and the table and
        /// the remaining triggers are left in place.
        /// </summary>
        private void DropTableAndDeleteFromFull(string Database, string TableName)
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "DELETE FROM '" + TableName + "'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TRIGGER Delete_From_Full_Because_" + TableName;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TRIGGER Insert_to_Full_from_" + TableName;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TRIGGER Update_Full_Because_" + TableName;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TABLE '" + TableName + "'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Opens the destination, attaches the local base as Source, creates the table and its
        /// three mirror triggers, then copies every row in. Because the insert trigger already
        /// exists, each copied row is also added to the destination's Full_Table. When the triggers
        /// already exist, CREATE TRIGGER throws before any row is copied.
        /// </summary>
        public void CreateTableFromAnotherDatabase(string DestinationString, string Database, string TableName)
        {
            using (SQLiteConnection connect = new SQLiteConnection(DestinationString))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "ATTACH DATABASE '" + _addressOfBases + @"\" + Database + ".xml" + "' as 'Source'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "create table IF NOT EXISTS [" + TableName + "](" + "[ID] INTEGER PRIMARY KEY AUTOINCREMENT," + "[Manufacturer] STRING, [Model] STRING, [Comment] STRING, [Manuf] STRING, [Mod] STRING, [Sysname] STRING, [INs] STRING, [OUTs] STRING, [Width] DOUBLE, [Height] DOUBLE, [Depth] DOUBLE, [Power] DOUBLE, [Options] STRING DEFAULT No,[Options_Hard] STRING DEFAULT No, [Type] STRING DEFAULT Square, [User] STRING DEFAULT Yes)";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    // Trigger names are quoted, so table names with spaces are kept as they are.
                    oCmd.CommandText = "CREATE TRIGGER 'Delete_From_Full_Because_" + TableName + "' AFTER DELETE ON " + "'" + TableName + "'" + " BEGIN " + "DELETE FROM Full_Table WHERE OLD." + "Model" + " = Model" + " AND User = 'Yes';" + "END;";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    string command = "CREATE TRIGGER 'Insert_to_Full_from_" + TableName + "'\n" +
            "            AFTER INSERT\n" +
            "            ON '" + TableName + "'\n" +
            @"            BEGIN
                            INSERT INTO Full_Table (
                               Manufacturer,
                               Model,
                               Comment,
                               Manuf,
                               Mod,
                               Sysname,
                               INs,
                               OUTs,
                               Width,
                               Height,
                               Depth,
                               Power,
                               Options,
                               Options_Hard,
                               Type,
                               User
                           )
                           VALUES (
                               NEW.Manufacturer,
                               NEW.Model,
                               NEW.Comment,
                               NEW.Manuf,
                               NEW.Mod,
                               NEW.Sysname,
                               NEW.INs,
                               NEW.OUTs,
                               NEW.Width,
                               NEW.Height,
                               NEW.Depth,
                               NEW.Power,
                               NEW.Options,
                               NEW.Options_Hard,
                               NEW.Type,
                               NEW.User
                           );
            END;";
                    oCmd.CommandText = command;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();

                    // Unlike the trigger made when a table is added, this update also requires
                    // Full_Table's User to equal the old row's User.
                    string Update_Command = "CREATE TRIGGER 'Update_Full_Because_" + TableName + "'\n" +
        "            AFTER UPDATE\n" +
        "            ON '" + TableName + "'\n" + @"
        BEGIN
            UPDATE Full_Table
            SET Manufacturer = NEW.Manufacturer,
            Model = NEW.Model,
            Comment = NEW.Comment,
            Manuf = NEW.Manuf,
            Mod = NEW.Mod,
            Sysname = NEW.Sysname,
            INs = NEW.INs,
            OUTs = NEW.OUTs,
            Width = NEW.Width,
            Height = NEW.Height,
            Depth = NEW.Depth,
            Power = NEW.Power,
            Options = NEW.Options,
            Options_Hard = NEW.Options_Hard,
            Type = NEW.Type,
            User = NEW.User
             WHERE OLD.Model = Model AND OLD.User = User;
        END;";
                    oCmd.CommandText = Update_Command;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    // SELECT * must return the 17 columns in the order of the table created above.
                    oCmd.CommandText = "insert into '" + TableName + "'" + "  select * from Source." + "'" + TableName + "'";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Returns every table name in the database, bookkeeping tables included; callers remove
        /// the ones they do not want.
        /// </summary>
        public static List<string> GetTables(string connectionString)
        {

            using (var con = new SQLiteConnection(connectionString))
            {
                con.Open();

                DataTable dt = con.GetSchema("Tables");
                List<string> tableNames = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    string tableName = (string)row[2];
                    tableNames.Add(tableName);
                }
                return tableNames;
            }
        }

        /// <summary>
        /// Deletes the selected model from its category table, refreshes the list, then deletes its
        /// rows in Options and Options_Hard. Any failure, including an empty selection, shows one
        /// generic message.
        /// </summary>
        private void Button_Devices_Remove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string baseName = getBaseName();
                DataRowView Table_Name = getTableName();
                string Table = Table_Name[0].ToString();
                DataRowView Model_Name = getDeviceName();
                string selectedItem = Model_Name[0].ToString();
                MessageBoxResult response = MessageBox.Show("Do you really want to delete the " + selectedItem + " device?", "Information", MessageBoxButton.YesNo);
                if (response == MessageBoxResult.No)
                {
                    return;
                }

                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + baseName + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        // Every row with that model in the table is deleted; the delete trigger
                        // clears the matching user rows in Full_Table.
                        oCmd.CommandText = "DELETE FROM '" + Table +
                                "' WHERE Model=@model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@model", selectedItem);
                        oCmd.ExecuteNonQuery();
                    }

                    connect.Close();
                }

                // The list is refreshed before the option rows are deleted; a failure there leaves
                // the list current but options behind.
                FillDataComboTables(baseName, Table, Listbox_Devices);


                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + baseName + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "DELETE FROM Options WHERE Manufacturer = @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@manufacturer", baseName);
                        oCmd.Parameters.AddWithValue("@model", selectedItem);
                        oCmd.ExecuteNonQuery();
                    }
                    connect.Close();
                }
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + baseName + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "DELETE FROM Options_Hard WHERE Manufacturer = @manufacturer AND Model = @model";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.Parameters.AddWithValue("@manufacturer", baseName);
                        oCmd.Parameters.AddWithValue("@model", selectedItem);
                        oCmd.ExecuteNonQuery();
                    }
                    connect.Close();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("There seems to be an issue with the device. Removal is currently unavailable.");
                return;
            }
        }

        /// <summary>
        /// Opens the shared-library manager as a modal dialog.
        /// </summary>
        private void BTN_ManageShared_Click(object sender, RoutedEventArgs e)
        {
            ManageShared MS = new ManageShared();
            MS.ShowDialog();
        }

        private void Button_Tables_Add_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call and moves the progress window
        /// forward.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.pbw.UpdateProgress(e.ProgressPercentage);
        }
        /// <summary>
        /// Runs SyncAllDatabases on a background worker with progress reporting turned on; the
        /// handler returns at once.
        /// </summary>
        private void ShowProgress()
        {
            try
            {

                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;

                worker.DoWork += new DoWorkEventHandler(SyncAllDatabases);
                worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);

                worker.RunWorkerAsync();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "ERROR");
            }
        }

        /// <summary>
        /// Copies each listed base into the shared folder on the worker thread. The button and
        /// progress window are touched through Dispatcher.Invoke, which runs them on the UI thread.
        /// Progress reports the count done; for example, 4 bases report 1 to 4 into a window sized
        /// for 4. When a shared copy cannot be deleted, the message is shown and the loop stops,
        /// leaving the button disabled.
        /// </summary>
        private void SyncAllDatabases(object sender, DoWorkEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                Sync_All_BTN.IsEnabled = false;
                pbw = new ProgressBarWindow(Listbox_Base.Items.Count);
                pbw.Show();
            });
            for (int i = 0; i < Listbox_Base.Items.Count; i++)
            {
                string selectedItem = Listbox_Base.Items.GetItemAt(i).ToString();
                // A new copy goes in directly; an existing one is deleted first because File.Copy
                // without overwrite throws when the target exists.
                if (!File.Exists(@"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml"))
                {
                    File.Copy(_addressOfBases + @"\" + selectedItem + ".xml", @"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                }
                else
                {
                    try
                    {
                        File.Delete(@"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                    }
                    catch (IOException exc)
                    {
                        MessageBox.Show(exc.Message);
                        return;
                    }
                    File.Copy(_addressOfBases + @"\" + selectedItem + ".xml", @"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                }
                (sender as BackgroundWorker).ReportProgress(i + 1);
            }
            Dispatcher.Invoke(() =>
            {
                Sync_All_BTN.IsEnabled = true;
                MessageBox.Show("The synchronization of all databases was successful.");
            });
        }

        /// <summary>
        /// Synchronous version of the same copy loop, run on the UI thread. Only the names now in
        /// the base list are copied, so a manufacturer filter limits it. A locked shared file stops
        /// the loop, and bases already copied stay copied.
        /// </summary>
        private void Sync_All_BTN_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < Listbox_Base.Items.Count; i++)
            {
                string selectedItem = Listbox_Base.Items.GetItemAt(i).ToString();
                if (!File.Exists(@"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml"))
                {
                    File.Copy(_addressOfBases + @"\" + selectedItem + ".xml", @"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                }
                else
                {
                    try
                    {
                        File.Delete(@"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                    }
                    catch (IOException exc)
                    {
                        MessageBox.Show(exc.Message);
                        return;
                    }
                    File.Copy(_addressOfBases + @"\" + selectedItem + ".xml", @"C:\Users\Public\SharedLibrary" + @"\" + selectedItem + ".xml");
                }
            }
            MessageBox.Show("The synchronization of all databases was successful.");
        }

        private void TextBox_Find_Device_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The pattern is wrapped in % on both sides, so any part of a model matches. SQLite's
            // LIKE ignores case for ASCII letters, and % or _ typed by the user still act as
            // wildcards.
            string searchPattern = TextBox_Find_Device.Text;

            if (SearchEverywhereCheckBox.IsChecked == false)
            {
                // With no table selected, or none in the database, there is no table to search.
                if (Listbox_Tables.SelectedItem == null) return;
                // Only the current table of the current base is searched; the pattern is passed as
                // a parameter, not pasted into the SQL.
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteDataAdapter sda = new SQLiteDataAdapter("SELECT Model from '" + Table + "' WHERE Model LIKE @pattern ORDER BY Model", connect))
                    {
                        sda.SelectCommand.Parameters.AddWithValue("@pattern", "%" + searchPattern + "%");
                        DataSet ds = new DataSet();
                        sda.Fill(ds, Table);
                        // Rows have a single Model column, so column 0 is still the model for the
                        // selection handler.
                        Listbox_Devices.ItemsSource = ds.Tables[0].DefaultView;
                        Listbox_Devices.DisplayMemberPath = "Model";
                    }
                    connect.Close();
                }
            }
            else
            {
                GetModelsFromAllDatabases(searchPattern);
            }

        }

        /// <summary>
        /// Searches the selected base's Full_Table for models containing the pattern, ignoring
        /// case. Each result is tagged with a category table that lists it, or with Full_Table when
        /// none does. The results fill _searchEverywhere and the models field in step, and the
        /// device list is bound to them. Only the selected base file is searched.
        /// </summary>
        private void GetModelsFromAllDatabases(string searchPattern)
        {
            models.Clear();
            _searchEverywhere.Clear();
            try
            {
                // When no base is selected, database is null and the search runs against a file
                // named ".xml" in the folder.
                object database = Listbox_Base.SelectedItem;
                try
                {
                    // This local list holds the raw matches; after this block, models again means
                    // the field, which receives only the entries that were added.
                    List<string> models = SQLiteMethods.ReturnList($@"Data Source={_addressOfBases}\{database}.xml;Version=3",
                    $"SELECT Model FROM Full_Table WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' ORDER BY Model",
                    "Model");
                    string[] tables = SQLiteMethods.ReturnList(_addressOfBases, database.ToString(), "SELECT name  FROM sqlite_master WHERE type='table' AND name IS NOT 'sqlite_sequence' AND name IS NOT 'Options' AND name IS NOT 'Options_Hard' AND name IS NOT 'Full_Table' AND name IS NOT 'Options_Backup' AND name IS NOT 'Parameters' AND name IS NOT 'OptionsHard_Backup' ORDER BY name", "name").ToArray();
                    Dictionary<string, List<string>> tableModels = new Dictionary<string, List<string>>();
                    // Each category table's models are loaded once, so matching below happens in
                    // memory.
                    foreach (string table in tables)
                    {
                        List<string> modelsList = SQLiteMethods.ReturnList($@"Data Source={_addressOfBases}\{database}.xml;Version=3",
                            $"SELECT Model FROM '{table}'",
                            "Model");
                        tableModels.Add(table, modelsList);
                    }
                    foreach (string model in models)
                    {
                        // Full_Table stays the table when no category table lists the model, and
                        // the selection handler then reads from Full_Table.
                        string foundTable = "Full_Table";
                        try
                        {

                            foreach (string table in tableModels.Keys)
                            {
                                if (tableModels[table].Contains(model))
                                {
                                    foundTable = table;
                                    break;
                                }
                            }
                            var item = new Item
                            {
                                Manufacturer = database.ToString(),
                                Table = foundTable,
                                Model = model
                            };
                            // Both lists grow together, so index i of the bound view always points
                            // at entry i of _searchEverywhere.
                            this._searchEverywhere.Add(item);
                            this.models.Add(model);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (SQLiteException)
                {
                }
                // The flag stays false while the device list is rebound, so the base and table
                // handlers skip any selection events this raises.
                updateListboxes = false;
                DataView data = CreateDataViewFromList(models);
                Listbox_Devices.ItemsSource = data;
                Listbox_Devices.DisplayMemberPath = "Model";
                updateListboxes = true;
            }
            catch (Exception)
            {
                // On failure both result lists end up empty and the device list shows nothing.
                models.Clear();
                Listbox_Devices.ItemsSource = models;
            }
        }

        /// <summary>
        /// Wraps strings in a one-column DataView named Model, so its rows look like single-table
        /// query rows. For example, ["A1", "B2"] gives two DataRowViews whose column 0 is "A1" and
        /// "B2".
        /// </summary>
        public DataView CreateDataViewFromList(List<string> dataList)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Model", typeof(string));

            foreach (string data in dataList)
            {
                table.Rows.Add(data);
            }

            return new DataView(table);
        }
        /// <summary>
        /// Switches to another database folder and saves it to settings. The base list is refilled
        /// in the file system's order without sorting, the other lists are emptied, and four
        /// buttons are enabled. The new title carries no mode label.
        /// </summary>
        private void Choose_Folder_Click(object sender, RoutedEventArgs e)
        {
            BetterFolderBrowser browser = new BetterFolderBrowser();
            browser.RootFolder = ElmeDor.Properties.Settings.Default.PathToDatabases;
            if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _addressOfBases = browser.SelectedPath;
                ElmeDor.Properties.Settings.Default.PathToDatabases = browser.SelectedPath;
                ElmeDor.Properties.Settings.Default.Save();
                string[] bases = Directory.GetFiles(_addressOfBases, "*.xml");
                Listbox_Base.Items.Clear();
                Listbox_Tables.ItemsSource = null;
                Listbox_Devices.ItemsSource = null;
                MW.Title = ElmeDor.Additional.StaticProperties.Version + _addressOfBases;
                foreach (string _base in bases)
                {
                    Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(_base));
                }

                Button_Base_Import.IsEnabled = true;
                ParametersImportBTN.IsEnabled = true;
                Sync_All_BTN.IsEnabled = true;
                ParametersBTN.IsEnabled = true;
            }
        }

        private void EditDeviceBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The manufacturer passed to GetDeviceInfo comes from the list box, while the file
                // opened comes from the Database field; both name the selected base.
                string Listbox_Base_Name = getBaseName();
                DataRowView DT_Table = getTableName();
                Table = DT_Table[0].ToString();
                DataRowView Model_Name = getDeviceName();
                string selectedItem = Model_Name[0].ToString();
                string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                Device dv = SQLiteMethods.GetDeviceInfo(Listbox_Base_Name, "Full_Table", selectedItem, selectedItem, connection);
                CreateDevice EditDevice = new CreateDevice(Database, Table, _addressOfBases, dv);
                // The editor is modal, so the refresh below runs after it closes.
                EditDevice.ShowDialog();

                // Normal mode reloads the table's list; search mode keeps the result list and only
                // redraws the edited device from Full_Table.
                if (SearchEverywhereCheckBox.IsChecked == false)
                {
                    FillDataComboTables(Database, Table, Listbox_Devices);
                    ParametersLoad();
                }
                else
                {
                    dv = SQLiteMethods.GetDeviceInfo(Listbox_Base_Name, "Full_Table", selectedItem, selectedItem, connection);
                    Device = dv.Model;
                    List<Connector> INs = BlockCalculations.GetConnectors(dv.INs, new List<string>());
                    List<Connector> OUTs = BlockCalculations.GetConnectors(dv.OUTs, new List<string>());
                    CanvasClass.CanvasDraw(dv, INs, OUTs, Block_Canvas, new List<string>());
                    ParametersLoad();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Something is wrong with device. You can not edit it.");
                return;

            }
        }

        /// <summary>
        /// Replaces a table's update trigger with the version that also matches User. It uses the
        /// caller's open connection, which the caller owns and closes. DROP TRIGGER throws when no
        /// such trigger exists.
        /// </summary>
        private void ChangeUpdateTrigger(string TableName, SQLiteConnection conn)
        {
            using (SQLiteCommand oCmd = conn.CreateCommand())
            {

                string commandText = string.Format("DROP TRIGGER Update_Full_Because_{0}", TableName);
                oCmd.CommandText = commandText;
                oCmd.CommandType = CommandType.Text;
                oCmd.ExecuteNonQuery();

                string command = "CREATE TRIGGER Update_Full_Because_" + TableName + "\n" +
            "            AFTER UPDATE\n" +
            "            ON '" + TableName + "'\n" + @"
        BEGIN
            UPDATE Full_Table
            SET Manufacturer = NEW.Manufacturer,
            Model = NEW.Model,
            Comment = NEW.Comment,
            Manuf = NEW.Manuf,
            Mod = NEW.Mod,
            Sysname = NEW.Sysname,
            INs = NEW.INs,
            OUTs = NEW.OUTs,
            Width = NEW.Width,
            Height = NEW.Height,
            Depth = NEW.Depth,
            Power = NEW.Power,
            Options = NEW.Options,
            Options_Hard = NEW.Options_Hard,
            Type = NEW.Type,
            User = NEW.User
             WHERE OLD.Model = Model AND OLD.User = User;
        END;";

                oCmd.CommandText = command;
                oCmd.CommandType = CommandType.Text;
                oCmd.ExecuteNonQuery();
            }
        }

        private void Import_BTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Merge object does its work when constructed; errors are shown as a warning.
                Merge merger = new Merge(this, _addressOfBases);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Warning", MessageBoxButton.OK);
            }
        }

        private void Textbox_Description_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        private void Textbox_Description_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {

        }

        /// <summary>
        /// Drops and recreates empty Options and Options_Hard tables, with ID primary keys, in the
        /// shared copy named by Database; every existing option row there is lost.
        /// </summary>
        private void RecreateOptionTables()
        {
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary" + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = "DROP TABLE Options";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "create table IF NOT EXISTS[Options]" +
"([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [OptName] STRING, [Comment] STRING, [Counter_Options] STRING)";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "DROP TABLE Options_Hard";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    oCmd.CommandText = "create table IF NOT EXISTS [Options_Hard] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [Manuf] STRING, [Mod] STRING, [OptName] STRING, [INs] STRING, [OUTs] STRING,[Comment] STRING, [Width] STRING, [Heigth] STRING,[Depth] STRING, [Power] STRING, [Counter_Options] STRING)";
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                    connect.Close();
                }
            }
        }

        /// <summary>
        /// Renames a table by copying: it creates the new table, copies every row with its ID,
        /// drops the old table, and then adds the three mirror triggers for the new name.
        /// Foreign-key checks are off during the copy. The steps are not in a transaction, so a
        /// failure part way leaves what was done so far.
        /// </summary>
        private void RenameTable_BTN_Click(object sender, RoutedEventArgs e)
        {
            DataRowView DT = (DataRowView)Listbox_Tables.SelectedValue;
            string Table_Name = DT[0].ToString();
            try
            {
                string baseName = Listbox_Base.SelectedItem.ToString();

                EnterTheName etn = new EnterTheName("Enter the table name", Table_Name);
                etn.ShowDialog();
                if (!etn.DialogResult.GetValueOrDefault())
                {
                    return;
                }
                string link = etn.ReturnValue();

                // A new name that already exists as a table, in any letter case, stops the rename
                // before anything changes.
                int result = CheckIfTableExists(Database, link);
                if (result > 0)
                {
                    MessageBox.Show("Table " + "'" + link + "'" + " is already in list of tables");
                    return;
                }
                result = 0;

                CreateTable(baseName, link, "([ID] INTEGER PRIMARY KEY AUTOINCREMENT,[Manufacturer] STRING, [Model] STRING, [Comment] STRING, [Manuf] STRING, [Mod] STRING, [Sysname] STRING, [INs] STRING, [OUTs] STRING, [Width] DOUBLE, [Height] DOUBLE, [Depth] DOUBLE, [Power] DOUBLE, [Options] STRING DEFAULT No,[Options_Hard] STRING DEFAULT No, [Type] STRING DEFAULT Square, [User] STRING DEFAULT Yes)");
                using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
                {
                    connect.Open();
                    using (SQLiteCommand oCmd = connect.CreateCommand())
                    {
                        oCmd.CommandText = "PRAGMA foreign_keys = 0;";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        // Rows are copied before the new triggers exist, so Full_Table gets no
                        // second copy of them.
                        oCmd.CommandText = string.Format(@"INSERT INTO '{0}' (
                          ID,
                          Manufacturer,
                          Model,
                          Comment,
                          Manuf,
                          Mod,
                          Sysname,
                          INs,
                          OUTs,
                          Width,
                          Height,
                          Depth,
                          Power,
                          Options,
                          Options_Hard,
                          Type,
                          User
                      )
                      SELECT ID,
                             Manufacturer,
                             Model,
                             Comment,
                             Manuf,
                             Mod,
                             Sysname,
                             INs,
                             OUTs,
                             Width,
                             Height,
                             Depth,
                             Power,
                             Options,
                             Options_Hard,
                             Type,
                             User
                        FROM '{1}';", link, Table_Name);
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        // SQLite drops the old table's triggers before its implicit delete, so no
                        // delete trigger fires and the Full_Table rows stay.
                        oCmd.CommandText = string.Format(@"DROP TABLE '{0}';", Table_Name);
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        // Trigger names are quoted, so a new name with spaces is kept as it is,
                        // unlike the add-table path, which uses underscores.
                        oCmd.CommandText = string.Format(@"CREATE TRIGGER 'Delete_From_Full_Because_{0}'
                                                            AFTER DELETE ON '{1}' BEGIN DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';END;", link, link);
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = string.Format(@"CREATE TRIGGER 'Insert_to_Full_from_{0}' AFTER INSERT ON '{1}' BEGIN INSERT INTO Full_Table 
                            (
                               Manufacturer,
                               Model,
                               Comment,
                               Manuf,
                               Mod,
                               Sysname,
                               INs,
                               OUTs,
                               Width,
                               Height,
                               Depth,
                               Power,
                               Options,
                               Options_Hard,
                               Type,
                               User
                           )
                           VALUES (
                               NEW.Manufacturer,
                               NEW.Model,
                               NEW.Comment,
                               NEW.Manuf,
                               NEW.Mod,
                               NEW.Sysname,
                               NEW.INs,
                               NEW.OUTs,
                               NEW.Width,
                               NEW.Height,
                               NEW.Depth,
                               NEW.Power,
                               NEW.Options,
                               NEW.Options_Hard,
                               NEW.Type,
                               NEW.User
                           );END;", link, link);
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                        oCmd.CommandText = string.Format(@"CREATE TRIGGER 'Update_Full_Because_{0}' AFTER UPDATE ON '{1}'
BEGIN
    UPDATE Full_Table
       SET Manufacturer = NEW.Manufacturer,
           Model = NEW.Model,
           Comment = NEW.Comment,
           Manuf = NEW.Manuf,
           Mod = NEW.Mod,
           Sysname = NEW.Sysname,
           INs = NEW.INs,
           OUTs = NEW.OUTs,
           Width = NEW.Width,
           Height = NEW.Height,
           Depth = NEW.Depth,
           Power = NEW.Power,
           Options = NEW.Options,
           Options_Hard = NEW.Options_Hard,
           Type = NEW.Type,
           User = NEW.User
     WHERE OLD.Model = Model;
END;", link, link);
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();

                        oCmd.CommandText = "PRAGMA foreign_keys = 1";
                        oCmd.CommandType = CommandType.Text;
                        oCmd.ExecuteNonQuery();
                    }
                    connect.Close();
                }
                // The table list is reloaded so the new name replaces the old.
                FillDataComboBases(baseName, Listbox_Tables);
            }
            catch (Exception)
            {
                MessageBox.Show("There seems to be an issue with the table name. The operation has been stopped.");
                return;
            }
        }

        private void AddParameterToDeviceBTN_Click(object sender, RoutedEventArgs e)
        {
            string DatabaseName = Listbox_Base.SelectedItem.ToString();
            var DeviceName = (DataRowView)Listbox_Devices.SelectedItem;
            // Opens the parameter-value editor for the base and the selected model; with nothing
            // selected, the indexing throws.
            ParameterValues PV = new ParameterValues(_addressOfBases, DatabaseName, DeviceName[0].ToString());
            PV.ShowDialog();
        }

        /// <summary>
        /// Sets Options_Hard to 'Yes' for the selected model in the selected table; the table's
        /// update trigger carries the change into Full_Table. Database, Table and Device are reset
        /// from the list boxes first. Any error is ignored.
        /// </summary>
        private void Rbtn_HO_yes_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Database = Listbox_Base.SelectedItem.ToString();
                DataRowView DT = (DataRowView)Listbox_Tables.SelectedValue;
                Table = DT[0].ToString();
                DataRowView DM = (DataRowView)Listbox_Devices.SelectedValue; Device = DM[0].ToString();
                string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                // The model is quoted as a literal with doubled quotes; for example, A'1 becomes
                // 'A''1'.
                string commandText = "UPDATE '" + Table + "' SET Options_Hard = 'Yes' WHERE Model = '" + Device.Replace("'", "''") + "';";
                RunQuery(connection, commandText);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as Rbtn_HO_yes_Click, writing 'No' to Options_Hard.
        /// </summary>
        private void Rbtn_HO_no_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Database = Listbox_Base.SelectedItem.ToString();
                DataRowView DT = (DataRowView)Listbox_Tables.SelectedValue;
                Table = DT[0].ToString();
                DataRowView DM = (DataRowView)Listbox_Devices.SelectedValue; Device = DM[0].ToString();
                string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                string commandText = "UPDATE '" + Table + "' SET Options_Hard = 'No' WHERE Model = '" + Device.Replace("'", "''") + "';";
                RunQuery(connection, commandText);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same pattern, writing 'Yes' to the Options column.
        /// </summary>
        private void Rbtn_SO_yes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Database = Listbox_Base.SelectedItem.ToString();
                DataRowView DT = (DataRowView)Listbox_Tables.SelectedValue;
                Table = DT[0].ToString();
                DataRowView DM = (DataRowView)Listbox_Devices.SelectedValue; Device = DM[0].ToString();
                string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                string commandText = "UPDATE '" + Table + "' SET Options = 'Yes' WHERE Model = '" + Device.Replace("'", "''") + "';";
                RunQuery(connection, commandText);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same pattern, writing 'No' to the Options column.
        /// </summary>
        private void Rbtn_SO_no_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Database = Listbox_Base.SelectedItem.ToString();
                DataRowView DT = (DataRowView)Listbox_Tables.SelectedValue;
                Table = DT[0].ToString();
                DataRowView DM = (DataRowView)Listbox_Devices.SelectedValue; Device = DM[0].ToString();
                string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                string commandText = "UPDATE '" + Table + "' SET Options = 'No' WHERE Model = '" + Device.Replace("'", "''") + "';";
                RunQuery(connection, commandText);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the connection, runs one statement without reading results, and closes it;
        /// exceptions go to the caller.
        /// </summary>
        public static void RunQuery(string connection, string command)
        {
            using (SQLiteConnection connect = new SQLiteConnection(connection))
            {
                connect.Open();
                using (SQLiteCommand oCmd = connect.CreateCommand())
                {
                    oCmd.CommandText = command;
                    oCmd.CommandType = CommandType.Text;
                    oCmd.ExecuteNonQuery();
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Creates Parameters.sqlite3 when absent and its Parameters table of id and name, then
        /// opens the list editor for it.
        /// </summary>
        private void ParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(_addressOfBases + @"\Parameters.sqlite3"))
            {
                SQLiteConnection.CreateFile(_addressOfBases + @"\Parameters.sqlite3");
            }
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");
            ParametersList PL = new ParametersList(_addressOfBases, "Parameters.sqlite3");
            PL.ShowDialog();
        }

        /// <summary>
        /// Copies the local parameters file into the shared folder, creating or overwriting it; a
        /// missing local file shows the exception message.
        /// </summary>
        private void ParametersImportBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!File.Exists(@"C:\Users\Public\SharedLibrary" + @"\Parameters.sqlite3"))
                {
                    File.Copy(_addressOfBases + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary" + @"\Parameters.sqlite3");
                    MessageBox.Show("The parameter synchronization has been successfully completed");
                }
                else
                {
                    // Overwritten, so the shared copy stays as it was when the copy fails.
                    File.Copy(_addressOfBases + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary" + @"\Parameters.sqlite3", true);
                    MessageBox.Show("The parameter synchronization has been successfully completed");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the device editor filled with the selected device's data under a new model name
        /// typed by the user, then reloads the list. The third argument to the name dialog is
        /// passed as shown. Any failure, including an empty selection, is ignored silently.
        /// </summary>
        private void CreateSimilarDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string baseName = getBaseName();
                DataRowView Table_Name = getTableName();
                Table = Table_Name[0].ToString();
                DataRowView Model_Name = getDeviceName();
                string selectedItem = Model_Name[0].ToString();

                EnterTheName etn = new EnterTheName("Enter the similar model name", selectedItem, "Copy");
                if (etn.ShowDialog().GetValueOrDefault())
                {
                    var connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                    var device = SQLiteMethods.GetDeviceInfo(baseName, "Full_Table", selectedItem, selectedItem,
                        connection);
                    // Only Model changes; every other field comes from the selected device's
                    // Full_Table row.
                    device.Model = etn.ReturnValue();
                    CreateDevice EditDevice = new CreateDevice(Database, Table, _addressOfBases, device);
                    EditDevice.ShowDialog();
                    FillDataComboTables(Database, Table, Listbox_Devices);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Moves the selected device to another category table of the same base, picked from a
        /// dialog. Choosing the table it is already in changes nothing.
        /// </summary>
        private void MoveDeviceToAnotherTable_Click(object sender, RoutedEventArgs e)
        {
            DataRowView Model_Name = getDeviceName();
            string selectedItem = Model_Name[0].ToString();
            string selectedDatabase = Listbox_Base.SelectedItem.ToString();
            // The list leaves out bookkeeping, backup and Parameters tables, so only category
            // tables can be picked.
            var listBuilder = "SELECT name  FROM sqlite_master WHERE type='table' AND name IS NOT 'sqlite_sequence' AND name IS NOT 'Options' AND name IS NOT 'Options_Hard' AND name IS NOT 'Full_Table' AND name IS NOT 'Options_Backup' AND name IS NOT 'Parameters' AND name IS NOT 'OptionsHard_Backup' ORDER BY name";
            List<string> tables = SQLiteMethods.ReturnList(_addressOfBases, selectedDatabase, listBuilder, "name");
            AllTables at = new AllTables(tables);
            at.ShowDialog();
            if (at.DialogResult.GetValueOrDefault())
            {
                var newTable = at.GetSelectedTable();
                var oldTable = getTableName();
                var oldTableString = oldTable[0].ToString();
                if (newTable != oldTableString)
                {
                    string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                    // The device is read before removal because removing it fires the delete
                    // trigger, which clears its Full_Table row.
                    Device device = SQLiteMethods.GetDeviceInfo(selectedDatabase, "Full_Table", selectedItem, selectedItem,
                        connection);
                    SQLiteMethods.RemoveDeviceFromTable(_addressOfBases, selectedDatabase, oldTableString, selectedItem);
                    SQLiteMethods.InsertDeviceToTable(_addressOfBases, selectedDatabase, newTable, device);
                    // Table still names the old table, so the reload shows it without the moved
                    // device.
                    FillDataComboTables(Database, Table, Listbox_Devices);
                }
            }
        }

        private void Rbtn_HO_yes_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// After a Yes, this window closes and the mode selection window opens as a modal dialog.
        /// </summary>
        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to change the mode of the AVCAD Database Manager?", "Information",
                MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SelectUser selectUser = new SelectUser();
                this.Close();
                selectUser.ShowDialog();
            }
        }

        /// <summary>
        /// Merges one chosen .xml base into the folder through MergeDatabases, then refills the
        /// base list and selects the merged base's name.
        /// </summary>
        private void Merge_BTN_Click(object sender, RoutedEventArgs e)
        {
            List<string> databases = new List<string>();
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "AVCAD Databases (*.xml)|*.xml";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileAddress = openFileDialog.FileName;
                string baseName = Path.GetFileNameWithoutExtension(fileAddress);
                var merge = new MergeDatabases(fileAddress, baseName, _addressOfBases);
                Listbox_Base.Items.Clear();
                string[] bases = Directory.GetFiles(_addressOfBases, "*.xml");
                foreach (string _base in bases)
                {
                    Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(_base));
                }

                // Selecting by name works only when a file of that name is now in the folder;
                // otherwise nothing is selected.
                Listbox_Base.SelectedItem = baseName;

            }
        }

        /// <summary>
        /// Saves each editor row for the current Database and Device. Each parameter's id is found
        /// by its name, then the existing Devices row for that device and id. With no row, REPLACE
        /// INTO without an id adds one; otherwise the known id makes REPLACE overwrite that row.
        /// Every canvas child must be a ParameterValueSmall, or the cast throws and the catch shows
        /// the message.
        /// </summary>
        private void SaveParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < MainCanvas.Children.Count; i++)
                {
                    ParameterValueSmall pc = (ParameterValueSmall)MainCanvas.Children[i];
                    string parameter = pc.ParameterTextBlock.Text;
                    string value = pc.ValueTextBox.Text;
                    // A missing parameters file stops the loop; rows saved before it stay saved.
                    if (!File.Exists(_addressOfBases + @"\Parameters.sqlite3"))
                    {
                        MessageBox.Show("There is no parameters database");
                        return;
                    }

                    string id = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", string.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", parameter.Replace("'", "''")));
                    string id_device = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", string.Format("SELECT ID FROM Devices WHERE manufacturer='{0}' and model='{1}' and parameter={2}", Database.Replace("'", "''"), Device.Replace("'", "''"), id));
                    // For example, the first save of a parameter with id 3 adds a row; a later
                    // save finds that row's id and replaces it in place.
                    if (id_device == "")
                    {
                        SoftDatabase.RunQuery("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", string.Format("REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}' )", Database.Replace("'", "''"), Device.Replace("'", "''"), value.Replace("'", "''"), id));
                    }
                    else
                    {
                        SoftDatabase.RunQuery("Data Source=" + _addressOfBases + @"\Parameters.sqlite3", string.Format("REPLACE INTO Devices(id, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}')", id_device, Database.Replace("'", "''"), Device.Replace("'", "''"), value.Replace("'", "''"), id));
                    }
                }
                MessageBox.Show("Parameters saved");
            }
            catch (Exception exc)
            {

                MessageBox.Show("Something went wrong! \n" + exc.Message);
            }
        }

        private void ExportBTN_Click(object sender, RoutedEventArgs e)
        {
            // Export work is done in ParametersMethod, based on the database folder.
            ParametersMethod.ExportParameters(_addressOfBases);
        }

        private void ImportBTN_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is imported unless the user answers Yes.
            MessageBoxResult result = MessageBox.Show("Would you like to replace the parameters table with the content from Excel?\nPlease make a backup first.", "Information", MessageBoxButton.YesNo);


            if (result == MessageBoxResult.Yes)
            {
                ParametersExcel.ImportExcelWithParameters(_addressOfBases);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Downloads the chosen initial databases from the remote "/Initial" folder into a new
        /// temporary folder and merges them into the database folder. Any duplicates reported by
        /// the merge dialog are listed, and the base list is refilled. The temporary folder is then
        /// deleted, ignoring failures.
        /// </summary>
        private void InitialDatabases_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectDatabaseToDownloadNextcloud initialDatabases = new SelectDatabaseToDownloadNextcloud(true);
                if (initialDatabases.ShowDialog().GetValueOrDefault())
                {
                    var neededFiles = initialDatabases.ReturnSelectedDatabases();
                    // GetTempFileName creates an empty file with a unique name; deleting it and
                    // making a folder of that name gives a fresh, empty folder.
                    string tempFolder = Path.GetTempFileName();
                    File.Delete(tempFolder);
                    Directory.CreateDirectory(tempFolder);
                    NextcloudLogPaid nlp = new NextcloudLogPaid(tempFolder, "/Initial", neededFiles);
                    nlp.ShowDialog();

                    string[] files = Directory.GetFiles(_addressOfBases, "*.xml");
                    List<string> tempFiles = Directory.GetFiles(tempFolder).ToList();
                    // The merge dialog receives the downloaded files and the current base files
                    // and writes into the database folder.
                    MergeDatabaseLog mdl = new MergeDatabaseLog(tempFiles, tempFolder, files, _addressOfBases);
                    if (mdl.ShowDialog().GetValueOrDefault())
                    {
                        List<CopiedDevice> duplicates = mdl.ReturnCopiedDevices();
                        CopiedDevices cpd = new CopiedDevices(duplicates);
                        cpd.ShowDialog();
                    }
                    // The lists are cleared and refilled whether or not the merge dialog was
                    // confirmed.
                    Listbox_Base.Items.Clear();
                    Listbox_Tables.ItemsSource = null;
                    Listbox_Devices.ItemsSource = null;
                    files = Directory.GetFiles(_addressOfBases, "*.xml");
                    foreach (string _base in files)
                    {
                        Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(_base));
                    }
                    try
                    {
                        Directory.Delete(tempFolder, true);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Opens a client with the given token and fetches the current account; any exception is
        /// rethrown to the caller.
        /// </summary>
        static async Task Run()
        {
            try
            {
                using (var dbx = new Dropbox.Api.DropboxClient
                    ("YOUR_DROPBOX_ACCESS_TOKEN"))
                {
                    var full = await dbx.Users.GetCurrentAccountAsync();
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Lists the "/Paid" folder and writes the text of every file in the first page of entries
        /// to the console.
        /// </summary>
        async Task ListRootFolder()
        {
            using (var dbx = new Dropbox.Api.DropboxClient
                ("YOUR_DROPBOX_ACCESS_TOKEN"))
            {
                var list = await dbx.Files.ListFolderAsync("/Paid");

                var entries = list.Entries;
                while (list.HasMore)
                {
                    list = await dbx.Files.ListFolderContinueAsync("/Paid");
                }
                foreach (var item in entries)
                {
                    if (item.IsFile)
                    {
                        using (var response = await dbx.Files.DownloadAsync("/Paid" + "/" + item.Name))
                        {
                            Console.WriteLine(await response.GetContentAsStringAsync());
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Runs only when the license check passes, then branches on the PremiumServer setting.
        /// Each of the three known values runs the same download, merge and refill flow as
        /// InitialDatabases against "/Paid", with its own dialogs; any other value does nothing.
        /// Errors are appended to a log file in the temp folder instead of being shown.
        /// </summary>
        private async void PremiumDatabases_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                bool canuse = CanUseTheSoftware();
                if (!canuse)
                {
                    return;
                }
                // Setting values are compared exactly, so a value differing only in letter case
                // matches no branch.
                if (ElmeDor.Properties.Settings.Default.PremiumServer == "YANDEX")
                {
                    SelectDatabaseToDownload premiumDatabases = new SelectDatabaseToDownload();
                    if (premiumDatabases.ShowDialog().GetValueOrDefault())
                    {
                        var neededFiles = premiumDatabases.ReturnSelectedDatabases();
                        string tempFolder = Path.GetTempFileName();
                        File.Delete(tempFolder);
                        Directory.CreateDirectory(tempFolder);
                        YandexLogPaid ylp = new YandexLogPaid(tempFolder, "/Paid", neededFiles);
                        ylp.ShowDialog();

                        string[] files = Directory.GetFiles(_addressOfBases, "*.xml");
                        List<string> tempFiles = Directory.GetFiles(tempFolder).ToList();
                        MergeDatabaseLog mdl = new MergeDatabaseLog(tempFiles, tempFolder, files, _addressOfBases);
                        if (mdl.ShowDialog().GetValueOrDefault())
                        {
                            List<CopiedDevice> duplicates = mdl.ReturnCopiedDevices();
                            CopiedDevices cpd = new CopiedDevices(duplicates);
                            cpd.ShowDialog();
                        }
                        Listbox_Base.Items.Clear();
                        Listbox_Tables.ItemsSource = null;
                        Listbox_Devices.ItemsSource = null;
                        files = Directory.GetFiles(_addressOfBases, "*.xml");
                        foreach (string _base in files)
                        {
                            Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(_base));
                        }
                        try
                        {
                            Directory.Delete(tempFolder, true);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                else if (ElmeDor.Properties.Settings.Default.PremiumServer == "DROPBOX")
                {
                    SelectDatabaseToDownloadDropbox premiumDatabases = new SelectDatabaseToDownloadDropbox();
                    if (premiumDatabases.ShowDialog().GetValueOrDefault())
                    {
                        var neededFiles = premiumDatabases.ReturnSelectedDatabases();
                        string tempFolder = Path.GetTempFileName();
                        File.Delete(tempFolder);
                        Directory.CreateDirectory(tempFolder);
                        DropboxLogPaid dlp = new DropboxLogPaid(tempFolder, "/Paid", neededFiles);
                        dlp.ShowDialog();

                        string[] files = Directory.GetFiles(_addressOfBases, "*.xml");
                        List<string> tempFiles = Directory.GetFiles(tempFolder).ToList();
                        MergeDatabaseLog mdl = new MergeDatabaseLog(tempFiles, tempFolder, files, _addressOfBases);

                        if (mdl.ShowDialog().GetValueOrDefault())
                        {
                            List<CopiedDevice> duplicates = mdl.ReturnCopiedDevices();
                            CopiedDevices cpd = new CopiedDevices(duplicates);
                            cpd.ShowDialog();
                        }
                        Listbox_Base.Items.Clear();
                        Listbox_Tables.ItemsSource = null;
                        Listbox_Devices.ItemsSource = null;
                        files = Directory.GetFiles(_addressOfBases, "*.xml");
                        foreach (string _base in files)
                        {
                            Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(_base));
                        }
                        try
                        {
                            Directory.Delete(tempFolder, true);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                else if (ElmeDor.Properties.Settings.Default.PremiumServer == "NEXTCLOUD")
                {
                    SelectDatabaseToDownloadNextcloud premiumDatabases = new SelectDatabaseToDownloadNextcloud();
                    if (premiumDatabases.ShowDialog().GetValueOrDefault())
                    {
                        var neededFiles = premiumDatabases.ReturnSelectedDatabases();
                        string tempFolder = Path.GetTempFileName();
                        File.Delete(tempFolder);
                        Directory.CreateDirectory(tempFolder);
                        NextcloudLogPaid nlp = new NextcloudLogPaid(tempFolder, "/Paid", neededFiles);
                        nlp.ShowDialog();

                        string[] files = Directory.GetFiles(_addressOfBases, "*.xml");
                        List<string> tempFiles = Directory.GetFiles(tempFolder).ToList();
                        MergeDatabaseLog mdl = new MergeDatabaseLog(tempFiles, tempFolder, files, _addressOfBases);

                        if (mdl.ShowDialog().GetValueOrDefault())
                        {
                            List<CopiedDevice> duplicates = mdl.ReturnCopiedDevices();
                            CopiedDevices cpd = new CopiedDevices(duplicates);
                            cpd.ShowDialog();
                        }
                        Listbox_Base.Items.Clear();
                        Listbox_Tables.ItemsSource = null;
                        Listbox_Devices.ItemsSource = null;
                        files = Directory.GetFiles(_addressOfBases, "*.xml");
                        foreach (string _base in files)
                        {
                            Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(_base));
                        }
                        try
                        {
                            Directory.Delete(tempFolder, true);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The log folder is created under the user's temp path when needed. The file is
                // appended to when it exists and created otherwise, in Unicode encoding.
                string date = DateTime.Now.ToString();
                string userpath = Path.GetTempPath().ToString() + "AVCAD\\";
                string avcadpath = "avcad_DM_logs.txt";
                DirectoryInfo directory = new DirectoryInfo(userpath);
                if (!directory.Exists)
                {
                    directory.Create();
                }
                bool txtexist = false;
                if (File.Exists(userpath + avcadpath))
                {
                    txtexist = true;
                }
                StreamWriter sw = new StreamWriter(userpath + avcadpath, txtexist, System.Text.Encoding.Unicode);
                sw.WriteLine(date + " Message: " + ex.Message);
                sw.Close();
            }
        }

        /// <summary>
        /// Asks the licensing component whether the software may be used, shows a message when it
        /// may not, and returns that answer.
        /// </summary>
        public static bool CanUseTheSoftware()
        {

            bool final = false;
            bool valid = false;
            string payLoad = "";
            List<string> keyProperties = new List<string>();
            List<string> devices = new List<string>();
            LimeLM ll = new LimeLM();
            bool result = ll.SoftwareCanBeUsed(out devices);
            if (!result)
            {
                valid = false;
            }
            else
            {
                valid = true;
            }
            if (!valid)
            {
                MessageBox.Show(@"You are not allowed to run the app. Please, check that your license is active in AVCAD License Manager. Or contact support@license-help.example");
            }

            return valid;
        }

        /// <summary>
        /// Rebuilds the base list from the folder, keeping files whose names contain the text,
        /// ignoring case; the table and device lists are emptied. For example, "bc" keeps "ABC". An
        /// empty text lists every base, because every string contains the empty string.
        /// </summary>
        private void TextBox_Find_Manufacturer_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchPattern = TextBox_Find_Manufacturer.Text;
            string[] bases = Directory.GetFiles(_addressOfBases, "*.xml");
            Listbox_Base.Items.Clear();
            Listbox_Tables.ItemsSource = null;
            Listbox_Devices.ItemsSource = null;
            foreach (string item in bases)
            {
                if (Path.GetFileNameWithoutExtension(item.ToUpper()).Contains(searchPattern.ToUpper()))
                {
                    Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(item));
                }
            }
        }

        /// <summary>
        /// Refills the table list of the current base with names containing the text, using the
        /// same exclusions as FillDataComboBases; errors are not caught here.
        /// </summary>
        private void TextBox_Find_Table_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchPattern = TextBox_Find_Table.Text;
            using (SQLiteConnection connect = new SQLiteConnection("Data Source=" + _addressOfBases + @"\" + Database + ".xml;Version=3"))
            {
                connect.Open();
                using (SQLiteDataAdapter sda = new SQLiteDataAdapter("SELECT name" +
                    " FROM sqlite_master" +
                    " WHERE type='table'" +
                    " AND name IS NOT 'sqlite_sequence'" +
                    " AND name IS NOT 'Options'" +
                    " AND name IS NOT 'Options_Hard'" +
                    " AND name IS NOT 'Full_Table'" +
                    " and name LIKE @pattern" +
                " ORDER BY name", connect))
                {
                    sda.SelectCommand.Parameters.AddWithValue("@pattern", "%" + searchPattern + "%");
                    DataSet ds = new DataSet();
                    sda.Fill(ds);
                    Listbox_Tables.DisplayMemberPath = "name";
                    Listbox_Tables.ItemsSource = ds.Tables[0].DefaultView;
                }
                connect.Close();
            }
        }

        /// <summary>
        /// Copies every file in the database folder, parameters file included, into a chosen
        /// folder. Existing files there are not overwritten. Each failure is recorded by file name
        /// and they are shown together at the end, or "Done" when there are none.
        /// </summary>
        private void BackupDatabasesBTN_Click(object sender, RoutedEventArgs e)
        {
            BetterFolderBrowser browser = new BetterFolderBrowser();
            var result = browser.ShowDialog();
            List<string> error = new List<string>();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string selectedPath = browser.SelectedFolder;
                var dbs = Directory.GetFiles(_addressOfBases).ToList();
                // The wait cursor is cleared in finally, even if the loop throws.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    foreach (string db in dbs)
                    {
                        try
                        {
                            var destFile = System.IO.Path.Combine(selectedPath, System.IO.Path.GetFileName(db));
                            File.Copy(db, destFile, false);
                        }
                        catch (Exception ex)
                        {
                            error.Add(string.Format("{0} - {1}", Path.GetFileName(db), ex.Message));
                        }
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                if (error.Count > 0)
                {
                    MessageBox.Show(string.Join("\r", error));
                }
                else
                {
                    MessageBox.Show("Done");
                }

            }
        }

        /// <summary>
        /// Opens the log folder under the user's temp path, creating it first when absent, by
        /// passing the path to the shell.
        /// </summary>
        private void LogsBTN_Click(object sender, RoutedEventArgs e)
        {
            string userpath = Path.GetTempPath().ToString() + "AVCAD\\";
            DirectoryInfo path = new DirectoryInfo(userpath);
            if (!path.Exists)
            {
                path.Create();
            }
            System.Diagnostics.Process.Start(path.ToString());
        }

        private void ParametersImportBTN_Click(object sender, MouseButtonEventArgs e)
        {

        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void TabItem_ChangeTabItem(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// A double-click opens the same editor as EditDeviceBTN_Click, with the same refresh
        /// afterwards.
        /// </summary>
        private void Listbox_Devices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string Listbox_Base_Name = getBaseName();
                DataRowView DT_Table = getTableName();
                Table = DT_Table[0].ToString();
                DataRowView Model_Name = getDeviceName();
                string selectedItem = Model_Name[0].ToString();
                string connection = string.Format(@"Data Source={0}\{1}.xml;Version=3", _addressOfBases, Database);
                Device dv = SQLiteMethods.GetDeviceInfo(Listbox_Base_Name, "Full_Table", selectedItem, selectedItem, connection);
                CreateDevice EditDevice = new CreateDevice(Database, Table, _addressOfBases, dv);
                EditDevice.ShowDialog();

                if (SearchEverywhereCheckBox.IsChecked == false)
                {
                    FillDataComboTables(Database, Table, Listbox_Devices);
                    ParametersLoad();
                }
                else
                {
                    dv = SQLiteMethods.GetDeviceInfo(Listbox_Base_Name, "Full_Table", selectedItem, selectedItem, connection);
                    Device = dv.Model;
                    List<Connector> INs = BlockCalculations.GetConnectors(dv.INs, new List<string>());
                    List<Connector> OUTs = BlockCalculations.GetConnectors(dv.OUTs, new List<string>());
                    CanvasClass.CanvasDraw(dv, INs, OUTs, Block_Canvas, new List<string>());
                    ParametersLoad();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Something is wrong with device. You can not edit it.");
                return;

            }
        }

        /// <summary>
        /// Unchecking clears the filter and puts the table selection back, as the selection
        /// handlers do; checking the box changes nothing until the filter text changes.
        /// </summary>
        private void SearchEverywhereCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (SearchEverywhereCheckBox.IsChecked == false)
            {
                var selectedItem = Listbox_Tables.SelectedItem;
                TextBox_Find_Device.Text = string.Empty;
                Listbox_Tables.SelectedItem = selectedItem;
            }
        }
    }
}
