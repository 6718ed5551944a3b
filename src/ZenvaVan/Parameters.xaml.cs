/*
 * Backs a window for browsing device databases: each .xml file in a chosen folder is opened as an
 * SQLite database, its tables are listed, and the models of the selected table are listed in turn.
 * Choosing a model shows its Comment, draws its block, and lays out one editor per parameter from
 * Parameters.sqlite3, which SaveParametersBTN_Click writes back. The selection handlers keep the
 * chosen database, table and model in static fields that later queries read, so each list is
 * filled before the next. Other handlers add or remove databases and tables and copy databases
 * into a shared library folder.
 */
using ElmeDor;
using ElmeDor.Additional;
using ElmeDor.GUI;
using ElmeDor.UserControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WK.Libraries.BetterFolderBrowserNS;

namespace ZenvaVan
{
    /// <summary>
    /// Logika interakcji dla klasy Parameters.xaml
    /// </summary>
    public partial class Parameters : Window
    {

        /// <summary>
        /// Inches in one millimetre, that is 1 / 25.4.
        /// </summary>
        private static double mmToInchValue = 0.039370078740157;

        /// <summary>
        /// Name of the selected database file without its extension. It rebuilds the file path and
        /// is also bound as the Manufacturer value in row lookups. Like every field here it is
        /// static, so all instances of this window share it.
        /// </summary>
        static string Database;
        /// <summary>
        /// Name of the selected table, read from column 0 of the selected row view in
        /// Listbox_Tables.
        /// </summary>
        static string Table;
        /// <summary>
        /// Model of the selected device, read from column 0 of the selected row view in
        /// Listbox_Devices.
        /// </summary>
        static string Device;
        /// <summary>
        /// Scratch row view, holding whichever list box row was read last.
        /// </summary>
        static DataRowView DT;
        /// <summary>
        /// Comment column of the selected device, or "" when it can't be read.
        /// </summary>
        static string Description_Of_Device;

        /// <summary>
        /// Filled by Get_All_Info_About_Device from the Manuf, Mod, Sysname, INs, OUTs and Power
        /// columns, then handed to CanvasDraw.
        /// </summary>
        static string ShortName;
        static string ShortModel;
        static string Sysname;
        static string INs;
        static string OUTs;
        static string Power;

        /// <summary>
        /// Also filled by Get_All_Info_About_Device, from the Options, Options_Hard and Type
        /// columns.
        /// </summary>
        static string Options;
        static string Hard_Options;
        static string Block_Form;
        /// <summary>
        /// Database name, model and "_1" joined, e.g. "Base" and "M1" give "BaseM1_1".
        /// </summary>
        static string Fullname;

        /// <summary>
        /// Folder holding the local database files and Parameters.sqlite3. It is set in the
        /// constructor and in Choose_Folder_Click, and every local connection string is built from
        /// it; the shared library paths are written out in full instead.
        /// </summary>
        static string _addressOfBases;

        /// <summary>
        /// Resolves the database folder first, asking the user when the saved setting is unusable.
        /// It then removes stray files, builds the UI and selects the first database, table and
        /// device in that order, because each list is filled from the selection above it.
        /// </summary>
        public Parameters()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
           
            // The shared library folder is made up front, because the sync and import handlers
            // copy files into it without creating it.
            if (!Directory.Exists(@"C:\Users\Public\SharedLibrary"))
            {
                Directory.CreateDirectory(@"C:\Users\Public\SharedLibrary");
            }
           

            // The setting holds the string C:\\ (C, colon, two backslashes) when no folder has
            // been chosen yet. That string is then replaced by the default folder under local
            // application data.
            if (ElmeDor.Properties.Settings.Default.PathToDatabases == "C:\\\\")
            {
                var pathBases = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AVCAD", "Databases");
                // Where the resources are not found, no folder is made, so a later start can still
                // fill it; the setting follows the folder whenever it exists.
                if (!Directory.Exists(pathBases) && Directory.Exists(@"..\..\Database\Databases Resources"))
                {
                    // The bundled databases are read from a path relative to the current working
                    // directory. File.Copy runs without overwrite, which cannot clash here because
                    // the folder was created just above, and a missing source file throws out of
                    // the constructor.
                    Directory.CreateDirectory(pathBases);
                    File.Copy(@"..\..\Database\Databases Resources\AJA.xml", Path.Combine(pathBases, "AJA.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Biamp.xml", Path.Combine(pathBases, "Biamp.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\BlackmagicDesign.xml", Path.Combine(pathBases, "BlackmagicDesign.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Bosch.xml", Path.Combine(pathBases, "Bosch.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Crestron.xml", Path.Combine(pathBases, "Crestron.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Extron.xml", Path.Combine(pathBases, "Extron.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Gefen.xml", Path.Combine(pathBases, "Gefen.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\GrassValley.xml", Path.Combine(pathBases, "GrassValley.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Kramer.xml", Path.Combine(pathBases, "Kramer.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Qlogic.xml", Path.Combine(pathBases, "Qlogic.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\QSC.xml", Path.Combine(pathBases, "QSC.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Samsung.xml", Path.Combine(pathBases, "Samsung.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Sennheiser.xml", Path.Combine(pathBases, "Sennheiser.xml"), false);
                }
                if (Directory.Exists(pathBases))
                {
                    ElmeDor.Properties.Settings.Default.PathToDatabases = pathBases;
                    ElmeDor.Properties.Settings.Default.Save();
                }
            }

            // Read back after the block above, so it already holds the default folder when one was
            // set.
            _addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;

            // The user is asked for a folder when the path is empty, still the placeholder, or
            // gone. Cancelling returns before InitializeComponent, so the window's title and lists
            // are never set up.
            if (_addressOfBases == "" || _addressOfBases == "C:\\\\" || !Directory.Exists(_addressOfBases))
            {
                var bf = new BetterFolderBrowser();
                if (bf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ElmeDor.Properties.Settings.Default.PathToDatabases = bf.SelectedPath;
                    ElmeDor.Properties.Settings.Default.Save();
                    _addressOfBases = bf.SelectedPath;
                }
                else return;     
            }


            // The folder is checked and cleaned before the listing below, so files that
            // CheckFolderForFalseStart deletes never show up as databases.
            CheckFolderExist(_addressOfBases);
            CheckFolderForFalseStart(_addressOfBases);



            // InitializeComponent must come after the folder is known, because the title shown
            // next includes the path, and the list boxes exist only after this call.
            InitializeComponent();
            Pars.Title = StaticProperties.Version + _addressOfBases + "                    Mode: Parameters";

            // Each .xml file is listed by its name without the extension. That name later serves
            // both to rebuild the path and as the Manufacturer value in queries.
            string[] files = Directory.GetFiles(_addressOfBases, "*.xml");

            foreach (string file in files)
            {
                Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(file));
            }

         


            // Only the first base is selected here. FillDataComboBases then binds Listbox_Tables
            // to a DataView, which is why the next step reads a DataRowView.
            if (Listbox_Base.Items.Count != 0)
            {
                if (Listbox_Base.SelectedIndex == -1) Listbox_Base.SelectedIndex = 0;
                Database = Listbox_Base.SelectedValue.ToString();
                FillDataComboBases(Database, Listbox_Tables);
                
            }

            if (Listbox_Tables.Items.Count != 0)
            {
                if (Listbox_Tables.SelectedIndex == -1) Listbox_Tables.SelectedIndex = 0;
                // Column 0 of the table list is the "name" column from sqlite_master.
                DT = (System.Data.DataRowView)Listbox_Tables.SelectedValue;
                Table = DT[0].ToString();
                FillDataComboTables(Database, Table, Listbox_Devices);
            }

            if (Listbox_Devices.Items.Count != 0)
            {
                if (Listbox_Devices.SelectedIndex == -1) Listbox_Devices.SelectedIndex = 0;
                // Column 0 of the device list is Model, aliased as FullDevice in
                // FillDataComboTables.
                DT = (System.Data.DataRowView)Listbox_Devices.SelectedValue;
                Device = DT[0].ToString();
                Description_Of_Device = GetDescriptionOfDevice(Database, Table, Device);
                Textbox_Description.Text = Description_Of_Device;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal:
        /// O'Neil becomes O''Neil. Null stays null, and string interpolation writes it as nothing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Despite its name, fills the given list box with the table names of the database, in name
        /// order. The bookkeeping tables sqlite_sequence, Options, Options_Hard and Full_Table are
        /// left out. A failure is shown in a message box and leaves the list box bound as it was.
        /// </summary>
        private void FillDataComboBases(string Database, ListBox LB)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
                {
                    conn.Open();
                    using (SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT name " +
                                                                        " FROM sqlite_master WHERE type='table' " +
                                                                        "AND name IS NOT 'sqlite_sequence' " +
                                                                        "AND name IS NOT 'Options' " +
                                                                        "AND name IS NOT 'Options_Hard' " +
                                                                        "AND name IS NOT 'Full_Table' " +
                                                                        "ORDER BY name", conn))
                    {
                        DataSet ds = new DataSet();

                        da.Fill(ds);
                        // DisplayMemberPath is set so the list shows the "name" column rather than
                        // the row view's type name.
                        LB.DisplayMemberPath = "name";
                        LB.ItemsSource = ds.Tables[0].DefaultView;
                    }
                    conn.Close();
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reloads the table list when another database is picked. When the selection is cleared
        /// while items remain, the first item is selected again, which raises this handler once
        /// more with a real selection.
        /// </summary>
        private void Listbox_Base_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Listbox_Base.Items.Count != 0)
                {
                    if (Listbox_Base.SelectedIndex == -1) Listbox_Base.SelectedIndex = 0;
                    Database = Listbox_Base.SelectedValue.ToString();
                    FillDataComboBases(Database, Listbox_Tables);

                    // The first table is selected so that Listbox_Tables_SelectionChanged loads
                    // its devices.
                    if (Listbox_Tables.SelectedIndex == -1) Listbox_Tables.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Lists the Model column of one table, aliased as FullDevice and sorted. SQLite reads the
        /// single-quoted name in this FROM position as a table name. There is no catch here, so
        /// errors reach the caller's handler; in the constructor nothing catches them.
        /// </summary>
        private void FillDataComboTables(string Database, string Table, ListBox LB)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                conn.Open();
                using (SQLiteDataAdapter da = new SQLiteDataAdapter("select Model as FullDevice from '" + Table + "' ORDER BY Model", conn))
                {
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    LB.DisplayMemberPath = "FullDevice";
                    LB.ItemsSource = ds.Tables[0].DefaultView;
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Clears the device list. An empty string is an enumerable of characters with none in it,
        /// so the list box ends up with no items.
        /// </summary>
        private void FillDataComboTables( ListBox LB)
        {
            LB.ItemsSource = "";
        }

        /// <summary>
        /// Loads the devices of the newly selected table. When the database has no tables, the
        /// device list, the drawn block and the description are all cleared, so nothing from the
        /// previous database stays on screen.
        /// </summary>
        private void Listbox_Tables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Listbox_Tables.Items.Count != 0)
                {
                    if (Listbox_Tables.SelectedIndex == -1) Listbox_Tables.SelectedIndex = 0;
                    DT = (System.Data.DataRowView)Listbox_Tables.SelectedValue;
                    Table = DT[0].ToString();
                    FillDataComboTables(Database, Table, Listbox_Devices);
                }
                else
                {
                    FillDataComboTables(Listbox_Devices);
                    Block_Canvas.Children.Clear();
                    Textbox_Description.Text = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads the Comment of the row whose Manufacturer equals the database name and whose Model
        /// equals the device. When no row matches, ExecuteScalar gives null and ToString throws,
        /// which the catch turns into "". A NULL Comment comes back as DBNull, whose ToString is
        /// also "".
        /// </summary>
        private string GetDescriptionOfDevice(string Database, string Table, string Device)
        {
            try
            {
                string connectionString = "Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3";
                string ResultFromDB;
                using (SQLiteConnection con = new SQLiteConnection(connectionString))
                {

                    con.Open();
                    using (var cmd = con.CreateCommand())
                    {
                        cmd.CommandText = "select Comment " +
                                          " from '" + Table +
                                          "' WHERE Manufacturer =  @manufacturer AND Model = @model";
                        // The database file name doubles as the Manufacturer value, so a row is
                        // found only when its Manufacturer column matches the file name exactly.
                        cmd.Parameters.AddWithValue("@manufacturer", Database);
                        cmd.Parameters.AddWithValue("@model", Device);
                        cmd.CommandType = CommandType.Text;
                        ResultFromDB = cmd.ExecuteScalar().ToString();
                    }
                    con.Close();
                }
                return ResultFromDB;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Runs two independent steps for the chosen device. The first shows the description and
        /// draws the block; the second rebuilds the parameter editors. Each has its own try, so a
        /// failure in the drawing still lets the parameters load.
        /// </summary>
        private void Listbox_Devices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Listbox_Devices.Items.Count != 0)
                {
                    if (Listbox_Devices.SelectedIndex == -1) Listbox_Devices.SelectedIndex = 0;
                    DT = (System.Data.DataRowView)Listbox_Devices.SelectedValue;
                    Device = DT[0].ToString();
                    Description_Of_Device = GetDescriptionOfDevice(Database, Table, Device);
                    Textbox_Description.Text = Description_Of_Device;


                    //Draw Blocks
                    // Cleared first, so a device that can't be read leaves no values of the one before.
                    INs = "";
                    OUTs = "";
                    Sysname = "";
                    ShortName = "";
                    ShortModel = "";
                    Power = "";


                    // Get_All_Info_About_Device fills the static fields that are passed straight
                    // on; the CanvasDraw instance itself is not kept, only given Block_Canvas and
                    // those values.
                    Get_All_Info_About_Device(Database, Table, Device);
                    new CanvasDraw(INs, OUTs, Block_Canvas, Sysname, ShortName, ShortModel, Power);


                }
            }
            catch (Exception exc)
            {
                // Shown as Device edit shows it.
                MessageBox.Show(exc.Message);
            }

            //Parameters
            try
            {
                // Editors are rebuilt from nothing for every device, and the height is reset
                // because each row below adds to it.
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;
                // The Devices table is made on demand, so the lookup below works on a
                // Parameters.sqlite3 that has only the Parameters table. IF NOT EXISTS makes
                // repeated runs do nothing.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
                // This device's stored values are matched by manufacturer (the database name) and
                // model.
                List<Parameter> deviceParameters = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"SELECT * FROM Devices WHERE manufacturer='{EscapeSql(Database)}' AND model='{EscapeSql(Device)}'");

                // All parameter names come from the Parameters table, so every device shows the
                // same list, and a device with no stored value shows "0" from FindValue.
                List<string> parameterNames = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");

                // Rows are placed 30 units apart from the top, and the canvas grows by 30 per row
                // plus one more 30 at the end, with a floor of 420. For example, 5 parameters give
                // 180, raised to 420, while 20 give 630.
                int i = 0;
                foreach (string p in parameterNames)
                {
                    MainCanvas.Height += 30;

                    ParameterValueSmall pv = new ParameterValueSmall(p, FindValue(p, deviceParameters));
                    MainCanvas.Children.Add(pv);
                    Canvas.SetLeft(pv, 20);
                    Canvas.SetTop(pv, i * 30);

                    i++;
                }

                MainCanvas.Height += 30;

                if (MainCanvas.Height < 420)
                {
                    MainCanvas.Height = 420;
                }
            }
            catch (Exception ex)
            {

            }


        }
        /// <summary>
        /// Returns the Value of the first entry whose ParameterForeign equals the given name,
        /// compared case-sensitively, or "0" when the list is empty or nothing matches. For
        /// example, with one entry {ParameterForeign "Weight", Value "3"}, "Weight" gives "3" and
        /// "Depth" gives "0".
        /// </summary>
        private string FindValue(string parameter, List<Parameter> parameters)
        {
            string returnMe = "0";

            Parameter val = null;
            if (parameters.Count > 0)
            {
                List<Parameter> foundParameters = parameters.Where(x => x.ParameterForeign == parameter).ToList();
                if (foundParameters.Count > 0)
                {
                    val = foundParameters.First();
                }
            }

            if (val != null)
            {
                returnMe = val.Value;
            }

            return returnMe;
        }

        /// <summary>
        /// Reads the block data of one device, the row matched by manufacturer and model, into the
        /// static fields. When no row matches, reading a column throws and the empty catch leaves
        /// the fields as the caller cleared them.
        /// </summary>
        private void Get_All_Info_About_Device(string Database, string Table, string Device)
        {
            try
            {
                string connectionString = "Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3";
                using (SQLiteConnection con = new SQLiteConnection(connectionString))
                {

                    con.Open();
                    using (var cmd = con.CreateCommand())
                    {
                        // The columns are read one by one, so a stored '?' or a NULL column leaves
                        // the other fields in place.
                        cmd.CommandText = "SELECT Manuf, Mod, Sysname, INs, OUTs, Power, Options, Type, Options_Hard" +
                                          " FROM '" + Table +
                                          "' WHERE Manufacturer =  @manufacturer AND Model = @model";
                        cmd.Parameters.AddWithValue("@manufacturer", Database);
                        cmd.Parameters.AddWithValue("@model", Device);
                        cmd.CommandType = CommandType.Text;
                        string[] ResultFromDB_Parsed;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            // Convert.ToString with the invariant culture turns DBNull into "" and
                            // writes numbers with a dot, so a Power of 12.5 reads as "12.5" under
                            // any system culture.
                            ResultFromDB_Parsed = Enumerable.Range(0, 9).Select(i => Convert.ToString(reader[i], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        }
                        cmd.ExecuteNonQuery();

                        // The indexes follow the column order of the SELECT above. Changing either
                        // one means changing the other.
                        ShortName = ResultFromDB_Parsed[0];
                        ShortModel = ResultFromDB_Parsed[1];
                        Sysname = ResultFromDB_Parsed[2];
                        INs = ResultFromDB_Parsed[3];
                        OUTs = ResultFromDB_Parsed[4];
                        Power = ResultFromDB_Parsed[5];
                        Options = ResultFromDB_Parsed[6];
                        Block_Form = ResultFromDB_Parsed[7];
                        Hard_Options = ResultFromDB_Parsed[8];


                        Fullname = Database + Device + "_1";
                    }
                    con.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts the list entries equal to the name, ignoring case, so "base" matches "Base" and
        /// gives 1. Only the entries currently in the list are compared, and that list may be
        /// narrowed by the manufacturer filter.
        /// </summary>
        private int CheckIfBaseExists(string Database, ListBox LB)
        {
            int FinalCounter = 0;
            for (int i = 0; i != LB.Items.Count; i++)
            {


                if (Database.Equals(LB.Items[i].ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    FinalCounter++;
                }
            }
            return FinalCounter;
        }
        /// <summary>
        /// Asks for a name and refuses one already listed. It then creates the database file with
        /// its three bookkeeping tables and appends the name to the list. Every failure, whatever
        /// its cause, ends in the same message about the name.
        /// </summary>
        private void Button_Bases_Add_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                EnterTheName ETN = new EnterTheName("Enter the database name");
                ETN.ShowDialog();
                if (ETN.DialogResult != true)
                {
                    return;
                }

                String BaseName = ETN.ReturnValue();
                int Check = CheckIfBaseExists(BaseName, Listbox_Base);
                if (Check > 0)
                {
                    MessageBox.Show("Base " + BaseName + " is already in list of bases");
                    return;
                }
                Check = 0;


                // The file is created before it is opened, and the new base is added to the list
                // only after all three tables exist.
                SQLiteConnection.CreateFile(_addressOfBases + "\\" + BaseName + ".xml");
                using (SQLiteConnection con = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + BaseName + ".xml;Version=3"))
                {
                    con.Open();
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        // Full_Table has the same columns as a device table, minus ID. The
                        // triggers made in Button_Tables_Add_Click and
                        // CreateTableFromAnotherDatabase keep it filled from each device table.
                        cmd.CommandText = "create table IF NOT EXISTS [Full_Table] (" +
                            "[Manufacturer] STRING, " +
                            "[Model] STRING, " +
                            "[Comment] STRING, " +
                            "[Manuf] STRING, " +
                            "[Mod] STRING, " +
                            "[Sysname] STRING, " +
                            "[INs] STRING, " +
                            "[OUTs] STRING, " +
                            "[Width] DOUBLE, " +
                            "[Height] DOUBLE, " +
                            "[Depth] DOUBLE, " +
                            "[Power] DOUBLE, " +
                            "[Options] STRING DEFAULT No," +
                            "[Options_Hard] STRING DEFAULT No, " +
                            "[Type] STRING DEFAULT Square, " +
                            "[User] STRING Default Yes)";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "create table IF NOT EXISTS [Options] (" +
                            "[ID] INTEGER PRIMARY KEY AUTOINCREMENT, " +
                            "[Manufacturer] STRING, " +
                            "[Model] STRING, " +
                            "[OptName] STRING, " +
                            "[Comment] STRING, " +
                            "[Counter_Options] STRING)";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        // This table spells its height column Heigth, and every other definition
                        // of Options_Hard in this class keeps that spelling, because the copies
                        // below match columns by position or by that name.
                        cmd.CommandText = "create table IF NOT EXISTS [Options_Hard] (" +
                            "[ID] INTEGER PRIMARY KEY AUTOINCREMENT, " +
                            "[Manufacturer] STRING, " +
                            "[Model] STRING, " +
                            "[Manuf] STRING DEFAULT No, " +
                            "[Mod] STRING DEFAULT No, " +
                            "[OptName] STRING, " +
                            "[INs] STRING, " +
                            "[OUTs] STRING, " +
                            "[Comment] STRING, " +
                            "[Width] DOUBLE DEFAULT 0," +
                            "[Heigth] DOUBLE DEFAULT 0," +
                            "[Depth] DOUBLE DEFAULT 0," +
                            "[Power] DOUBLE DEFAULT 0," +
                            "[Counter_Options] STRING Default No)";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    con.Close();
                }


                // The new name goes to the end of the list; the list is not sorted again.
                Listbox_Base.Items.Add(BaseName);

            }
            catch (Exception)
            {
                MessageBox.Show("Something is wrong with name of database. Operation stopped.");
            }


        }

        /// <summary>
        /// Deletes the selected database file after a Yes answer and removes it from the list. When
        /// no base is left, the table and device lists are unbound. File.Delete does not throw for
        /// a file that is already gone.
        /// </summary>
        private void Button_Bases_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (Listbox_Base.SelectedItem == null) return;
            string RemovedBase = Listbox_Base.SelectedItem.ToString();

            var result = MessageBox.Show("Do you really want to modify " + RemovedBase + "?", "Information", MessageBoxButton.YesNo);
            try
            {
                if (result == MessageBoxResult.No)
                {
                    return;
                }
                System.IO.File.Delete(_addressOfBases + "\\" + RemovedBase + ".xml");
                Listbox_Base.Items.Remove(RemovedBase);
                if (Listbox_Base.Items.Count == 0)
                {
                    Listbox_Tables.ItemsSource = null;
                    Listbox_Devices.ItemsSource = null;
                }
                Listbox_Base.Items.Refresh();

                Listbox_Tables.Items.Refresh();

                RemovedBase = string.Empty;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Information", MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// Counts the tables of a database whose name matches, ignoring case through COLLATE
        /// NOCASE, with the name bound as a parameter. SQLite table names are themselves
        /// case-insensitive, so the result is 0 or 1, and "rack" finds "Rack".
        /// </summary>
        private int CheckIfTableExists(string Database, string Table)
        {
            int FinalCounter;
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name = @name COLLATE NOCASE";
                    cmd.Parameters.AddWithValue("@name", Table);
                    cmd.CommandType = CommandType.Text;
                    FinalCounter = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
            return FinalCounter;
        }


        /// <summary>
        /// Adds a device table to the selected database, together with the three triggers that
        /// mirror its rows into Full_Table. With no base selected, the first line throws and the
        /// generic message is shown.
        /// </summary>
        private void Button_Tables_Add_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string BaseName = Listbox_Base.SelectedItem.ToString();
                EnterTheName ETN = new EnterTheName("Enter the table name");
                ETN.ShowDialog();
                if (ETN.DialogResult != true)
                {
                    return;
                }

                String TableName = ETN.ReturnValue();

                // The duplicate check uses the static Database field, and CreateTable and
                // CreateTrigger open the file named by that same field.
                int Check = CheckIfTableExists(Database, TableName);
                if (Check > 0)
                {
                    MessageBox.Show("Table '" + TableName + "' is already in list of tables");
                    return;
                }
                Check = 0;


                // Device tables get an autoincrement ID on top of the Full_Table columns.
                CreateTable(BaseName, TableName, "(" +
                        "[ID] INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "[Manufacturer] STRING, " +
                        "[Model] STRING, " +
                        "[Comment] STRING, " +
                        "[Manuf] STRING, " +
                        "[Mod] STRING, " +
                        "[Sysname] STRING, " +
                        "[INs] STRING, " +
                        "[OUTs] STRING, " +
                        "[Width] DOUBLE, " +
                        "[Height] DOUBLE, " +
                        "[Depth] DOUBLE, " +
                        "[Power] DOUBLE, " +
                        "[Options] STRING DEFAULT No," +
                        "[Options_Hard] STRING DEFAULT No, " +
                        "[Type] STRING DEFAULT Square, " +
                        "[User] STRING DEFAULT Yes)");

                // The trigger names embed the table name, and DropTable and DropTableFromDest drop
                // triggers by these exact names. After a row is deleted, this trigger removes the
                // Full_Table rows with the same Model whose User is 'Yes'.
                CreateTrigger(BaseName, "CREATE TRIGGER 'Delete_From_Full_Because_" + TableName + "' " +
                    "AFTER DELETE ON \"" + TableName + "\" " +
                    "BEGIN " +
                    "DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';" +
                    "END;");

                // After each insert, the new row is copied column by column into Full_Table.
                string triggerCommand = "CREATE TRIGGER 'Insert_to_Full_from_" + TableName + @"'
            AFTER INSERT
            ON '" + TableName + @"'
            BEGIN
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

                CreateTrigger(BaseName, triggerCommand);

                // After an update, every Full_Table row whose Model equals the old Model is
                // overwritten, whatever its User value. For example, renaming model A to B in this
                // table also renames A to B in Full_Table.
                string triggerUpdate = "CREATE TRIGGER 'Update_Full_Because_" + TableName + @"'
            AFTER UPDATE
            ON '" + TableName + @"'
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
                CreateTrigger(BaseName, triggerUpdate);
                // The table list is reloaded so the new table appears in name order.
                FillDataComboBases(BaseName, Listbox_Tables);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something is wrong with name of table. Operation stopped.");
            }

        }

        /// <summary>
        /// Runs "create table IF NOT EXISTS" with the bracketed name and the given column list. The
        /// brackets let a name contain spaces. The file opened is the one named by the static
        /// Database field.
        /// </summary>
        private void CreateTable(string BaseName, string TableName, string Command)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "create table IF NOT EXISTS [" + TableName + "]" + Command;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }
        }


        /// <summary>
        /// Runs one complete statement, such as a CREATE TRIGGER, against the database named by the
        /// static Database field.
        /// </summary>
        private void CreateTrigger(string BaseName, string Command)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = Command;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }
        }

        /// <summary>
        /// Empties the table before dropping it, so its delete trigger removes the mirrored
        /// Full_Table rows whose User is 'Yes'. If any step in the try fails, the steps after it
        /// are skipped, but the finally block still drops the table. SQLite also drops a table's
        /// triggers together with the table.
        /// </summary>
        private void DropTable(string BaseName, string TableName)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    try
                    {
                        cmd.CommandText = "DELETE FROM '" + TableName + "'";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DROP TRIGGER Delete_From_Full_Because_" + TableName;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DROP TRIGGER Insert_to_Full_from_" + TableName;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DROP TRIGGER Update_Full_Because_" + TableName;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {

                    }

                    finally
                    {
                        cmd.CommandText = "DROP TABLE '" + TableName + "'";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                   
                }
                con.Close();
            }
        }

        /// <summary>
        /// Throws when no base is selected, since SelectedValue is then null.
        /// </summary>
        public string getBaseName()
        {
            return Listbox_Base.SelectedValue.ToString();
        }

        /// <summary>
        /// Returns null when no table is selected; the cast of null does not throw.
        /// </summary>
        public DataRowView getTableName()
        {
            return (DataRowView)Listbox_Tables.SelectedValue;
        }

        /// <summary>
        /// Returns null when no device is selected.
        /// </summary>
        public DataRowView getDeviceName()
        {
            return (DataRowView)Listbox_Devices.SelectedValue;
        }

        /// <summary>
        /// Creates the folder when it is missing and reports a failure in a message box instead of
        /// throwing.
        /// </summary>
        private void CheckFolderExist(string Path)
        {
            if (!Directory.Exists(Path))
            {
                try
                {
                    Directory.CreateDirectory(Path);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes every .xml file whose name starts with "._", so such files never appear in the
        /// database list. A delete that fails throws to the caller.
        /// </summary>
        private void CheckFolderForFalseStart(string Path)
        {
            string filePattern = "._*.xml";
            string[] filesToDelete = Directory.GetFiles(Path, filePattern);

            foreach (var item in filesToDelete)
            {
                System.IO.File.Delete(item);
            }
        }

        /// <summary>
        /// Rebuilds the shared copy of one database from the local one. Every device table in the
        /// shared copy is dropped and recreated from the local table. Then Options and Options_Hard
        /// are rebuilt from a backup taken of the shared copy the first time, followed by the local
        /// rows.
        /// </summary>
        private void SyncDatabases(string Source, string Destination, string Database)
        {

            List<string> SourceTables = GetTables("Data Source=" + _addressOfBases + "\\" + Database + ".xml");
            List<string> DestTables = GetTables("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml");
            List<string> DestTables_Copy = GetTables("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml");

            SourceTables.Remove("Options");
            SourceTables.Remove("Options_Hard");
            SourceTables.Remove("Full_Table");
            SourceTables.Remove("sqlite_sequence");

            DestTables.Remove("Options");
            DestTables.Remove("Options_Hard");
            DestTables.Remove("Full_Table");
            DestTables.Remove("sqlite_sequence");

            DestTables_Copy.Remove("Options");
            DestTables_Copy.Remove("Options_Hard");
            DestTables_Copy.Remove("Full_Table");
            DestTables_Copy.Remove("sqlite_sequence");

            // Every shared device table is dropped and also taken out of DestTables_Copy, which
            // leaves that list empty. As a result, the loop below recreates each source table.
            for (int i = 0; i < DestTables.Count(); i++)
            {
                DropTableFromDest(Database, DestTables[i]);
                DestTables_Copy.Remove(DestTables[i]);
            }

            for (int i = 0; i < SourceTables.Count(); i++)
            {
                if (!DestTables_Copy.Contains(SourceTables[i]))
                {
                    CreateTableFromAnotherDatabase("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", Database, SourceTables[i]);
                }
            }

            // The key is removed before the backup is copied, because the later INSERT ... SELECT
            // * combines rows whose IDs can repeat.
            RemoveOptionsPrimaryKey();

            List<string> tableList = SoftDatabase.ReturnList("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", "SELECT name " +
                                                                                                                                                    " FROM sqlite_master WHERE type='table'", "name");

            // The backup is made only when Options_Backup is missing, so later runs reuse the rows
            // saved on the first run.
            if (!tableList.Contains("Options_Backup"))
            {
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", "create table IF NOT EXISTS [Options_Backup] (" +
                        "[ID] INTEGER, " +
                        "[Manufacturer] STRING, " +
                        "[Model] STRING, " +
                        "[OptName] STRING, " +
                        "[Comment] STRING, " +
                        "[Counter_Options] STRING)");


                RemoveOptionsPrimaryKey();
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", "INSERT INTO Options_Backup " +
                                            " SELECT * FROM Options;");
            }

            tableList.Clear();


            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    // Options is dropped on every run, so a repeat run gives the backup rows plus
                    // the current local rows instead of an ever-growing table. The local file is
                    // attached in this same connection so it can be read as Source_Options.
                    cmd.CommandText = "DROP TABLE Options";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "ATTACH DATABASE '" + _addressOfBases + "\\" + Database + ".xml' as 'Source_Options'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "create table IF NOT EXISTS["+ "Options" + "](" +
                        "[ID] INTEGER PRIMARY KEY AUTOINCREMENT, " +
                        "[Manufacturer] STRING, " +
                        "[Model] STRING, " +
                        "[OptName] STRING, " +
                        "[Comment] STRING, " +
                        "[Counter_Options] STRING)";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    // The new table is rebuilt without its key before the two copies. For example,
                    // backup IDs 1, 2, 3 and local IDs 1, 2 end up as five rows with IDs 1, 2, 3,
                    // 1, 2, which a primary key would reject.
                    RemoveOptionsPrimaryKey();

                    cmd.CommandText = "INSERT INTO Options SELECT * FROM Options_Backup";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO Options SELECT * FROM Source_Options.Options";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    connection.Close();
                }
            }

            RemoveHardOptionsPrimaryKey();

            tableList = SoftDatabase.ReturnList("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", "SELECT name " +
                                                                                                                                                    " FROM sqlite_master WHERE type='table'", "name");

            // The same single backup is made for Options_Hard. Its column list must keep the count
            // and order of Options_Hard, because SELECT * copies by position.
            if (!tableList.Contains("OptionsHard_Backup"))
            {
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", "create table IF NOT EXISTS [OptionsHard_Backup] (" +
                       "[ID] INTEGER, " +
                       "[Manufacturer] STRING, " +
                       "[Model] STRING, " +
                       "[Manuf] STRING, " +
                        "[Mod] STRING, " +
                        "[OptName] STRING, " +
                       "[INs] STRING, " +
                       "[OUTs] STRING," +
                       "[Comment] STRING, " +
                        "[Width] STRING, " +
                        "[Heigth] STRING," +
                        "[Depth] STRING, " +
                        "[Power] STRING, " +
                       "[Counter_Options] STRING)");


                RemoveHardOptionsPrimaryKey();
                SoftDatabase.RunQuery("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml", "INSERT INTO OptionsHard_Backup " +
                                            " SELECT * FROM Options_Hard;");
            }

            tableList.Clear();


            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "DROP TABLE Options_Hard";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    // A new connection is opened, so the local file is attached again under the
                    // same name.
                    cmd.CommandText = "ATTACH DATABASE '" + _addressOfBases + "\\" + Database + ".xml' as 'Source_Options'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "create table IF NOT EXISTS [" + "Options_Hard" + "]"
                        + " ([ID] INTEGER, " +
                        "[Manufacturer] STRING, " +
                        "[Model] STRING, " +
                        "[Manuf] STRING, " +
                        "[Mod] STRING, " +
                        "[OptName] STRING, " +
                        "[INs] STRING, " +
                        "[OUTs] STRING," +
                        "[Comment] STRING, " +
                        "[Width] STRING, " +
                        "[Heigth] STRING," +
                        "[Depth] STRING, " +
                        "[Power] STRING, " +
                        "[Counter_Options] STRING)";

                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    RemoveHardOptionsPrimaryKey();

                    cmd.CommandText = "INSERT INTO Options_Hard SELECT * FROM OptionsHard_Backup";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO Options_Hard SELECT * FROM Source_Options.Options_Hard";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    connection.Close();
                }
            }

            SourceTables.Clear();
            DestTables.Clear();
            DestTables_Copy.Clear();
        }

        /// <summary>
        /// Rebuilds the shared Options table with ID as a plain INTEGER instead of an autoincrement
        /// key, so repeated IDs are allowed. Rows go into a temporary table, the table is dropped
        /// and recreated, and the rows are copied back by column name. Foreign key checks are off
        /// during the swap.
        /// </summary>
        private void RemoveOptionsPrimaryKey()
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"PRAGMA foreign_keys = 0";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    // The temporary name is fixed, so this step fails if a table with that name is
                    // left over from an earlier run.
                    cmd.CommandText = @"CREATE TABLE sqlitestudio_temp_table AS SELECT * " +
                                                            "FROM Options";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"DROP TABLE Options";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"CREATE TABLE Options (
                    ID INTEGER,
                    Manufacturer    STRING,
                    Model STRING,
                    OptName         STRING,
                    Comment STRING,
                    Counter_Options STRING
                        ) ";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"INSERT INTO Options (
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

                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"DROP TABLE sqlitestudio_temp_table";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"PRAGMA foreign_keys = 1";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Rebuilds the shared Options_Hard table the same way, with ID as a plain INTEGER and the
        /// size columns as STRING. The rows are copied back with SELECT *, so the new column list
        /// must match the old one in count and order.
        /// </summary>
        private void RemoveHardOptionsPrimaryKey()
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"PRAGMA foreign_keys = 0";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"CREATE TABLE sqlitestudio_temp_table AS SELECT * " +
                                                            "FROM Options_Hard";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"DROP TABLE Options_Hard";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"create table IF NOT EXISTS [" + "Options_Hard" + "]" + " ([ID] INTEGER, [Manufacturer] STRING, " +
                            "[Model] STRING, " +
                            "[Manuf] STRING, " +
                            "[Mod] STRING, " +
                            "[OptName] STRING, " +
                            "[INs] STRING, " +
                            "[OUTs] STRING," +
                            "[Comment] STRING, " +
                            "[Width] STRING, " +
                            "[Heigth] STRING," +
                            "[Depth] STRING, " +
                            "[Power] STRING, " +
                            "[Counter_Options] STRING)";

                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"INSERT INTO Options_Hard 
                    SELECT *
                    FROM sqlitestudio_temp_table ";

                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = @"DROP TABLE sqlitestudio_temp_table";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"PRAGMA foreign_keys = 1";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }





        /// <summary>
        /// Drops one device table from the shared copy. The DELETE comes first, so the delete
        /// trigger clears the matching Full_Table rows. A failing trigger drop is ignored, but a
        /// failing DELETE or DROP TABLE throws to the caller.
        /// </summary>
        private void DropTableFromDest(string Database, string TableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM '" + TableName + "'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    try { 
                        cmd.CommandText = "DROP TRIGGER Delete_From_Full_Because_" + TableName;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DROP TRIGGER Insert_to_Full_from_" + TableName;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DROP TRIGGER Update_Full_Because_" + TableName;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    catch(Exception ex)
                    {

                    }

                    cmd.CommandText = "DROP TABLE '" + TableName + "'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Same steps as DropTableFromDest, but without the catch, so the first failing statement
        /// throws and the steps after it are not run.
        /// </summary>
        private void DropTableAndDeleteFromFull(string Database, string TableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM '" + TableName + "'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TRIGGER Delete_From_Full_Because_" + TableName;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TRIGGER Insert_to_Full_from_" + TableName;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TRIGGER Update_Full_Because_" + TableName;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TABLE '" + TableName + "'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Creates one device table in the destination database and fills it from the same-named
        /// table of the local database, attached as Source. The triggers are created before the
        /// rows are copied, so each copied row is also inserted into the destination's Full_Table.
        /// </summary>
        public void CreateTableFromAnotherDatabase(string DestinationString, string Database, string TableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection(DestinationString))
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {

                    cmd.CommandText = "ATTACH DATABASE '" + _addressOfBases + "\\" + Database + ".xml' as 'Source'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "create table IF NOT EXISTS [" + TableName + "]" + "([ID] INTEGER PRIMARY KEY AUTOINCREMENT,[Manufacturer] STRING, " +
                            "[Model] STRING, " +
                            "[Comment] STRING, " +
                            "[Manuf] STRING, " +
                            "[Mod] STRING, " +
                            "[Sysname] STRING, " +
                            "[INs] STRING, " +
                            "[OUTs] STRING, " +
                            "[Width] DOUBLE, " +
                            "[Height] DOUBLE, " +
                            "[Depth] DOUBLE, " +
                            "[Power] DOUBLE, " +
                            "[Options] STRING DEFAULT No," +
                            "[Options_Hard] STRING DEFAULT No, " +
                            "[Type] STRING DEFAULT Square, " +
                            "[User] STRING DEFAULT Yes)";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();


                    // If the table already existed with its triggers, this CREATE TRIGGER throws
                    // and no rows are copied.
                    cmd.CommandText = "CREATE TRIGGER 'Delete_From_Full_Because_" + TableName + @"' 
                                            AFTER DELETE ON '" + TableName + "' BEGIN DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';END;";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();


                    string triggerCommand = "CREATE TRIGGER 'Insert_to_Full_from_" + TableName + @"'
            AFTER INSERT
            ON '" + TableName + @"'
            BEGIN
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

                    cmd.CommandText = triggerCommand;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    // Unlike the update trigger in Button_Tables_Add_Click, this one also requires
                    // the old User value to match.
                    string triggerUpdate = "CREATE TRIGGER 'Update_Full_Because_" + TableName + @"'
            AFTER UPDATE
            ON '" + TableName + @"'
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
                    cmd.CommandText = triggerUpdate;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    // SELECT * copies by position, including the ID values, so the local table
                    // must have these 17 columns in this order.
                    cmd.CommandText = "insert into '" + TableName + "'  " +
                                      "select * from Source.'" + TableName + "'";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Lists the table names of any SQLite connection string. Column 2 of the "Tables" schema
        /// row is read as the name. The result can include sqlite_sequence and the bookkeeping
        /// tables, which callers remove themselves.
        /// </summary>
        public static List<string> GetTables(String connectionString)
        {
            using (SQLiteConnection con = new SQLiteConnection(connectionString))
            {
                con.Open();
                DataTable dt = con.GetSchema("Tables");
                List<string> tables = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    tables.Add(row[2].ToString());
                }
                return tables;
            }
        }


        private void BTN_ManageShared_Click(object sender, RoutedEventArgs e)
        {
            ManageShared MS = new ManageShared();
            MS.ShowDialog();

        }

        private void Button_Tables_Add_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Copies each listed database into the shared library. The list may be narrowed by the
        /// manufacturer filter, so only the databases shown are copied. An existing shared copy is
        /// deleted and copied again, and then every table in it except sqlite_sequence gets its
        /// Manufacturer column set to the shared file name. Any exception leaves the loop and skips
        /// the success message.
        /// </summary>
        private void Sync_All_BTN_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < Listbox_Base.Items.Count; i++)
            {
                string item = Listbox_Base.Items.GetItemAt(i).ToString();

                if (!File.Exists("C:\\Users\\Public\\SharedLibrary\\" + item + ".xml"))
                {
                    File.Copy(_addressOfBases + "\\" + item + ".xml", @"C:\Users\Public\SharedLibrary\" + item + ".xml");
                }
                else
                {
                    File.Delete(@"C:\Users\Public\SharedLibrary\" + item + ".xml");  //Destination
                    File.Copy(_addressOfBases + "\\" + item + ".xml", @"C:\Users\Public\SharedLibrary\" + item + ".xml");

                    string sharedName = "";

                    // The shared file name is looked up ignoring case, and its spelling is taken
                    // as it appears on disk. The file just copied is among those listed, so a
                    // match is found.
                    string[] DestinationDatabases = Directory.GetFiles(@"C:\\Users\\Public\\SharedLibrary\\");
                    List<string> destinationNames = new List<string>();
                    for (int j = 0; j < DestinationDatabases.Length; j++)
                    {

                        destinationNames.Add(Path.GetFileNameWithoutExtension(DestinationDatabases[j]));
                    }
                    foreach (string name in destinationNames)
                    {
                        if (item.ToUpper().Equals(name.ToUpper()))
                        {
                            sharedName = name;
                        }
                    }
                    using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + sharedName + ".xml;Version=3"))
                    {
                        connection.Open();
                        using (var cmd = connection.CreateCommand())
                        {
                            List<string> SourceTables = GetTables("Data Source=C:\\Users\\Public\\SharedLibrary\\" + sharedName + ".xml");
                            foreach (var table in SourceTables)
                            {
                                if (table != "sqlite_sequence")
                                {
                                    // For example, copying base "Base" sets Manufacturer to "Base"
                                    // in every row of every table, including the bookkeeping
                                    // tables.
                                    cmd.CommandText = "UPDATE '" + table + "' SET Manufacturer = @manufacturer";
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@manufacturer", sharedName);
                                    cmd.CommandType = CommandType.Text;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            SourceTables.Clear();
                        }
                        connection.Close();
                    }
                    System.Threading.Thread.Sleep(100);
                }
            }
            MessageBox.Show("Synchronization of all databases was successful");
        }

        /// <summary>
        /// Narrows the device list to models containing the typed text, using LIKE with % on both
        /// sides. SQLite's LIKE ignores case for ASCII letters, and an empty box gives %% and lists
        /// all models. The new view names its column Model instead of FullDevice, which doesn't
        /// matter because the selection handler reads column 0.
        /// </summary>
        private void TextBox_Find_Device_TextChanged(object sender, TextChangedEventArgs e)
        {
            string FindMe = TextBox_Find_Device.Text;
            // With no table selected, or none in the database, there is no table to search.
            if (Listbox_Tables.SelectedItem == null) return;
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                conn.Open();
                using (SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT Model from '" + Table + "' WHERE Model LIKE @find ORDER BY Model", conn))
                {
                    da.SelectCommand.Parameters.AddWithValue("@find", "%" + FindMe + "%");
                    DataSet ds = new DataSet();
                    da.Fill(ds, Table);
                    Listbox_Devices.ItemsSource = ds.Tables[0].DefaultView;
                    Listbox_Devices.DisplayMemberPath = "Model";
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Switches to another database folder and saves it in the settings. The lists are then
        /// cleared and the base list is filled from the new folder. The static Database, Table and
        /// Device fields keep their old values until a new selection is made.
        /// </summary>
        private void Choose_Folder_Click(object sender, RoutedEventArgs e)
        {
            var bfb = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
            bfb.RootFolder = ElmeDor.Properties.Settings.Default.PathToDatabases;
            if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _addressOfBases = bfb.SelectedPath;
                ElmeDor.Properties.Settings.Default.PathToDatabases = bfb.SelectedPath;
                ElmeDor.Properties.Settings.Default.Save();
                string[] files = Directory.GetFiles(_addressOfBases, "*.xml");

                Listbox_Base.Items.Clear();
                Listbox_Tables.ItemsSource = null;
                Listbox_Devices.ItemsSource = null;
                Pars.Title = StaticProperties.Version + _addressOfBases;



                foreach (string file in files)
                {
                    Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(file));
                }

               
                Button_Base_Import.IsEnabled = true;
                ExportBTN.IsEnabled = true;
                ParametersBTN.IsEnabled = true;
            }
        }

        private bool CheckIfTableExists(string tableName)
        {
            bool result;

            try
            {
                var checkTable = new System.Data.Odbc.OdbcCommand(
                    "select case when exists((select * from information_schema.tables where table_name = ?)) then 1 else 0 end");
                checkTable.Parameters.AddWithValue("@table_name", tableName);
                result = ((int)checkTable.ExecuteScalar() == 1);
            }
            catch
            {
                try
                {
                    result = true;
                    var checkTableExists = new System.Data.Odbc.OdbcCommand(
                        "select 1 from '" + tableName + "' where 1 = 0");

                    checkTableExists.ExecuteNonQuery();
                }
                catch
                {
                    result = false;
                }
            }

            return result;
        }

        private void Textbox_Description_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Textbox_Description_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {

        }

        /// <summary>
        /// Copies the local Parameters.sqlite3 into the shared library, creating the copy or
        /// overwriting it. A missing local file or a failed copy is reported with the exception's
        /// message.
        /// </summary>
        private void Button_Base_Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!File.Exists("C:\\Users\\Public\\SharedLibrary\\Parameters.sqlite3"))
                {
                    File.Copy(_addressOfBases + "\\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3");
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
                else
                {
                    // Overwritten, so the shared copy stays as it was when the copy fails.
                    File.Copy(_addressOfBases + "\\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3", true);
                    MessageBox.Show("The parameter synchronization has been completed successfully");
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Drops Options and Options_Hard in the shared copy of the current database and recreates
        /// both empty, with autoincrement keys.
        /// </summary>
        private void RecreateOptionTables()
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "DROP TABLE Options";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "create table IF NOT EXISTS[" + "Options" + "](" +
                        "[ID] INTEGER PRIMARY KEY AUTOINCREMENT, " +
                        "[Manufacturer] STRING, " +
                        "[Model] STRING, " +
                        "[OptName] STRING, " +
                        "[Comment] STRING, " +
                        "[Counter_Options] STRING)";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TABLE Options_Hard";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "create table IF NOT EXISTS [" + "Options_Hard" + "]" + " ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, " +
                            "[Model] STRING, " +
                            "[Manuf] STRING, " +
                            "[Mod] STRING, " +
                            "[OptName] STRING, " +
                            "[INs] STRING, " +
                            "[OUTs] STRING," +
                            "[Comment] STRING, " +
                            "[Width] STRING, " +
                            "[Heigth] STRING," +
                            "[Depth] STRING, " +
                            "[Power] STRING, " +
                            "[Counter_Options] STRING)";

                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Makes sure Parameters.sqlite3 and its Parameters table exist before opening the list
        /// editor, which is given the folder and the file name.
        /// </summary>
        private void ParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(_addressOfBases + "\\Parameters.sqlite3"))
            {
                SQLiteConnection.CreateFile(_addressOfBases + "\\Parameters.sqlite3");
            }
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");

            ParametersList pl = new ParametersList(_addressOfBases, "Parameters.sqlite3");
            pl.ShowDialog();
        }

        /// <summary>
        /// Opens the value editor for the selected base and device. If either is missing, the
        /// exception is swallowed and nothing opens.
        /// </summary>
        private void AddParameterToDeviceBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string DB = Listbox_Base.SelectedItem.ToString();
                DataRowView DT = (System.Data.DataRowView)Listbox_Devices.SelectedItem;
                ParameterValues pv = new ParameterValues(_addressOfBases, DB, DT[0].ToString());
                pv.ShowDialog();
            }
            catch { }
        }

        private void ExportBTN_Click(object sender, RoutedEventArgs e)
        {
            ParametersMethod.ExportParameters(_addressOfBases);
        }

        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            // This window is closed before SelectUser is shown as a dialog.
            var result = MessageBox.Show("Do you want to change mode of the AVCAD Database Manager?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SelectUser su = new SelectUser();
                this.Close();
                su.ShowDialog();
            }
        }

        private void ImportBTN_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Do you want to replace the table of parameters with the content of Excel?\nPlease, make the backup first.", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                ParametersExcel.ImportExcelWithParameters(_addressOfBases);
            }
        }

        /// <summary>
        /// Writes each editor's value into the Devices table of Parameters.sqlite3. The parameter's
        /// ID is looked up first, then any existing row for this manufacturer, model and parameter.
        /// A row found is replaced under its own id, and otherwise a new row is inserted. For
        /// example, parameter id 4 with an existing row id 17 replaces row 17. Rows written before
        /// a failure stay written.
        /// </summary>
        private void SaveParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < MainCanvas.Children.Count; i++)
                {

                    // Every child of MainCanvas must be a ParameterValueSmall, or the cast throws
                    // into the catch.
                    ParameterValueSmall pv = (ParameterValueSmall)MainCanvas.Children[i];
                    string parameter = pv.ParameterTextBlock.Text;
                    string value = pv.ValueTextBox.Text;

                    // The file check sits inside the loop, so with no editors on the canvas
                    // "Parameters saved" is shown without checking for the file.
                    if (!File.Exists(_addressOfBases + "\\Parameters.sqlite3"))
                    {
                        MessageBox.Show("There is no parameters database");
                        return;
                    }

                    string parameterID = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"SELECT ID FROM Parameters WHERE parameter='{EscapeSql(parameter)}'");
                    string ID = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"SELECT ID FROM Devices WHERE manufacturer='{EscapeSql(Database)}' and model='{EscapeSql(Device)}' and parameter={parameterID}");

                    // An empty result from the lookup is treated as "no row yet", so the REPLACE
                    // leaves out id and SQLite assigns a new one.
                    if (ID == "")
                    {
                        SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('{EscapeSql(Database)}','{EscapeSql(Device)}','{EscapeSql(value)}','{parameterID}' )");
                    }
                    else
                    {
                        SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", $"REPLACE INTO Devices(id, manufacturer, model, value, parameter) VALUES ('{ID}','{EscapeSql(Database)}','{EscapeSql(Device)}','{EscapeSql(value)}', '{parameterID}')");
                    }
                }
                MessageBox.Show("Parameters saved");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong! \n" + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the base list with the files whose names contain the typed text, ignoring case.
        /// The table and device lists are unbound because the selected base may no longer be
        /// listed. The adding, removing and syncing of bases all work on this narrowed list.
        /// </summary>
        private void TextBox_Find_Manufacturer_TextChanged(object sender, TextChangedEventArgs e)
        {
            string FindMan = TextBox_Find_Manufacturer.Text;

            string[] files = Directory.GetFiles(_addressOfBases, "*.xml");

            Listbox_Base.Items.Clear();
            Listbox_Tables.ItemsSource = null;
            Listbox_Devices.ItemsSource = null;

            foreach (string file in files)
            {
                if ((Path.GetFileNameWithoutExtension(file.ToUpper())).Contains(FindMan.ToUpper()))
                {
                    Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(file));
                }
            }

        }

        /// <summary>
        /// Narrows the table list of the current database to names containing the typed text. The
        /// same bookkeeping tables are left out as in FillDataComboBases. The database is the one
        /// named by the static Database field, and there is no catch here.
        /// </summary>
        private void TextBox_Find_Table_TextChanged(object sender, TextChangedEventArgs e)
        {
            string FindTab = TextBox_Find_Table.Text;
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                conn.Open();
                using (SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT name " +
                                                                       " FROM sqlite_master WHERE type='table' " +
                                                                       "AND name IS NOT 'sqlite_sequence' " +
                                                                       "AND name IS NOT 'Options' " +
                                                                       "AND name IS NOT 'Options_Hard' " +
                                                                       "AND name IS NOT 'Full_Table' " +
                                                                        "and name LIKE @find ORDER BY name", conn))
                {
                    da.SelectCommand.Parameters.AddWithValue("@find", "%" + FindTab + "%");
                    DataSet ds = new DataSet();

                    da.Fill(ds);
                    Listbox_Tables.DisplayMemberPath = "name";
                    Listbox_Tables.ItemsSource = ds.Tables[0].DefaultView;
                }
                conn.Close();
            }
        }
    }
}
