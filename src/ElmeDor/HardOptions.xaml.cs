/*
 * Edits one hard option of a device model in a WPF window and stores it in the SQLite database
 * file at `{_addressOfBases}\{Database}.xml`. The five-argument constructor loads an existing
 * option and draws its connectors; the four-argument one starts an empty form. Rows added to the
 * input and output canvases, together with the name, power and comment boxes, feed a block preview
 * that is redrawn as the user types. Saving first brings the Options_Hard table to the expected
 * column layout, then counts existing rows with the same model and option name, and deletes them
 * after a Yes confirmation. It then inserts the new row and flags the device in its own table and
 * in Full_Table. Most state sits in static fields, so all open windows share it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElmeDor.SQLite;
using static ElmeDor.WPF.CanvasMethods;
using static ElmeDor.SQLite.SQLiteMethods;
using static ElmeDor.Additional.BlockCalculations;
using static ElmeDor.Additional.CanvasClass;
using ElmeDor.Additional;
using System.Data.SQLite;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;

namespace ElmeDor
{
    /// <summary>
    /// Логика взаимодействия для HardOptions.xaml
    /// </summary>
    public partial class HardOptions : Window
    {
        #region Fields
        /// <summary>
        /// Layer names for the connector rows, filled from the keys of CreateLayers. Static, like
        /// the lists below, so a second window sees and resets the same instances.
        /// </summary>
        private static List<string> Layers = new List<string>();
        private static List<ComboBox> Layer_Input = new List<ComboBox>();
        private static List<TextBox> Quantity_Input = new List<TextBox>();
        private static List<TextBox> Connector_Input = new List<TextBox>();
        private static List<TextBox> Description_Input = new List<TextBox>();
        private static List<Button> Button_Add_Input = new List<Button>();
        private static List<Button> Button_Delete_Input = new List<Button>();
        private static List<int> Offset_In_Counter = new List<int>();

        private static List<ComboBox> Layer_Output = new List<ComboBox>();
        private static List<TextBox> Quantity_Output = new List<TextBox>();
        private static List<TextBox> Connector_Output = new List<TextBox>();
        private static List<TextBox> Description_Output = new List<TextBox>();
        private static List<Button> Button_Add_Output = new List<Button>();
        private static List<Button> Button_Delete_Output = new List<Button>();
        private static List<int> Offset_Out_Counter = new List<int>();

        /// <summary>
        /// Cleared on every save.
        /// </summary>
        private static List<int> InsInfo = new List<int>();
        private static List<int> OutsInfo = new List<int>();

        /// <summary>
        /// Database file name without extension, used as the file name and as the Manufacturer
        /// value in the preview and the device-table updates. Table_local names the device table
        /// that gets the Options_Hard flag.
        /// </summary>
        private static string Database_local = "";
        private static string Table_local = "";

        /// <summary>
        /// Connector strings built from the canvases at save time, each replaced by "No" when empty
        /// before insertion.
        /// </summary>
        private static string INs = "";
        private static string OUTs = "";
        private static string Layer_INs;
        private static string Layer_OUTs;
        /// <summary>
        /// Folder that holds the database files, joined with a backslash to form the SQLite Data
        /// Source path.
        /// </summary>
        private static string _addressOfBases = "";

        /// <summary>
        /// Scratch values overwritten by Inputs and Outputs for each parsed connector segment.
        /// </summary>
        private static int Number;
        private static string Type;
        private static string Description;

        private static int Offset_Int_Counter = 0;

        /// <summary>
        /// Set to true after each successful insert, before the device tables are flagged.
        /// </summary>
        private static bool _optionsExists = false;

        private static double mmToInchValue = 0.039370078740157;

        /// <summary>
        /// Both action buttons are enabled only while the option name is non-empty, so an option
        /// can never be tested or saved without a name.
        /// </summary>
        private void SetButton()
        {
            if (TextBox_OptName.Text != "")
            {
                BTN_Add_To_Base.IsEnabled = true;
                BTN_Test_Block.IsEnabled = true;
            }
            else
            {
                BTN_Add_To_Base.IsEnabled = false;
                BTN_Test_Block.IsEnabled = false;
            }
        }

        private static int Offset_Int_Counter_Out = 0;

        /// <summary>
        /// Row count used when the new-option constructor draws both connector canvases.
        /// </summary>
        private static int _quantityOfStrings = 30;

        /// <summary>
        /// Running totals of connector numbers, reset at the start of each INs_Info_Divide or
        /// OUTs_Info_Divide pass.
        /// </summary>
        private static int SUM_INs = 0;
        private static int SUM_OUTs = 0;

        private double inchValue = 25.4;

        /// <summary>
        /// Per-segment results of the parsing methods, appended and never cleared in this class, so
        /// repeated parses keep adding entries.
        /// </summary>
        private static List<string> LIST_INs = new List<string>();
        private static List<string> LIST_OUTs = new List<string>();

        private static List<string> LIST_INs_Descr = new List<string>();
        private static List<string> LIST_OUTs_Descr = new List<string>();

        private static List<string> LIST_INS_Numbers = new List<string>();
        private static List<string> LIST_OUTS_Numbers = new List<string>();

        private static List<string> List_INs_Layers = new List<string>();
        private static List<string> List_OUTs_Layers = new List<string>();
        #endregion

        /// <summary>
        /// Opens an empty form for a new option. Buttons start disabled until a name is typed. The
        /// static row-control lists and offset counters are cleared so that rows from a previous
        /// window do not carry over.
        /// </summary>
        public HardOptions(string Database, string Model, string Table, string _addressOfBases_From_Outer)
        {
            InitializeComponent();
            BTN_Add_To_Base.IsEnabled = false;
            BTN_Test_Block.IsEnabled = false;
            // Model and manufacturer are kept statically because the save path and the existence
            // check read them rather than the form.
            _model = Model;

            _manufacturer = Database;

            // CreateLayers ignores its argument and always returns the same fixed map, so only its
            // display-name keys end up in Layers.
            Layers.Clear();
            Layers = CreateLayers(Layers).Keys.ToList();

            // Both canvases get the same fixed number of rows (30).
            CanvasRedrawUC(_quantityOfStrings, Canvas_IN);
            CanvasRedrawUC(_quantityOfStrings, Canvas_OUT);

            Offset_Int_Counter = 0;
            Offset_Int_Counter_Out = 0;

            Offset_In_Counter.Clear();
            Offset_Out_Counter.Clear();

            Layer_Input.Clear();
            Quantity_Input.Clear();
            Connector_Input.Clear();
            Description_Input.Clear();

            Layer_Output.Clear();
            Quantity_Output.Clear();
            Connector_Output.Clear();
            Description_Output.Clear();

            _addressOfBases = _addressOfBases_From_Outer;

            Database_local = Database;
            Table_local = Table;
        }

        private static string _model;
        private static string _manufacturer;
        private static string _optName;

        /// <summary>
        /// Opens the form for an existing option: reads it by name from the database and fills the
        /// boxes and canvases with its values.
        /// </summary>
        public HardOptions(string Database, string Model, string Table, string _addressOfBases_From_Outer, string optionName)
        {
            InitializeComponent();
            _model = Model;
            _manufacturer = Database;
            _optName = optionName;

            Layers = CreateLayers(Layers).Keys.ToList();

            // The file has an .xml extension but is opened as a SQLite database.
            var sqLitePath = $"Data Source={_addressOfBases_From_Outer}\\{Database}.xml;Version=3";
            var hardOption = GetHardOption(sqLitePath, Database, optionName);

            // Each side's stored connector string is turned into a connector list. A fresh empty
            // list is passed for the second argument.
            var connectorsIn = GetConnectors(hardOption.INs, new List<string>());
            var connectorsOut = GetConnectors(hardOption.OUTs, new List<string>());

            // Both canvases get twice the larger side's connector count as rows. For example, 3
            // inputs and 5 outputs give 10 rows on each canvas. Equal counts take the output
            // count, which gives the same result.
            var connectors = (connectorsIn.Count > connectorsOut.Count) ? connectorsIn.Count * 2 : connectorsOut.Count * 2;
            CanvasRedrawUC(connectors, Canvas_IN);
            CanvasRedrawUC(connectors, Canvas_OUT);

            // Buttons stay disabled while the form is being filled and are enabled at the end,
            // since a loaded option already has a name.
            BTN_Add_To_Base.IsEnabled = false;
            BTN_Test_Block.IsEnabled = false;

            _addressOfBases = _addressOfBases_From_Outer;
            Database_local = Database;
            Table_local = Table;

            Layers = CreateLayers(Layers).Keys.ToList();

            // Writing the name box runs its TextChanged handler, which replaces ?, ", ' and | with
            // underscores. A stored name containing those characters is therefore shown, and later
            // saved, in altered form.
            TextBox_OptName.Text = hardOption.OptName;
            TextBox_Power.Text = hardOption.Power;
            Comment_TextBox.Text = hardOption.Comment;

            // Connectors are placed after the rows are drawn, so each canvas already has room for
            // them.
            CanvasAddConnector(connectorsIn, Canvas_IN);
            CanvasAddConnector(connectorsOut, Canvas_OUT);

            BTN_Test_Block.IsEnabled = true;
            BTN_Add_To_Base.IsEnabled = true;
        }

        /// <summary>
        /// Parses a number written with either comma or dot decimals. The comma is swapped for a
        /// dot and the string is parsed with "." as separator. For example, "12,5" gives 12.5. Text
        /// that does not parse, such as "", "abc" or "1,2,3" (which becomes "1.2.3"), returns
        /// defaultValue.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {
            value = value.Replace(",", ".");
            return double.TryParse(value, NumberStyles.Any, new NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            }, out var number) ? number : defaultValue;
        }

        /// <summary>
        /// Fills blank power with "0" and blank comment with "No comments" in the boxes themselves,
        /// so the defaults are visible and are what gets saved.
        /// </summary>
        private void DefaultInformation()
        {
            if (string.IsNullOrEmpty(TextBox_Power.Text))
            {
                TextBox_Power.Text = "0";
            }

            if (string.IsNullOrEmpty(Comment_TextBox.Text))
            {
                Comment_TextBox.Text = "No comments";
            }
        }

        /// <summary>
        /// Refreshes the visualisaion of block
        /// </summary>
        public void RefreshBlock()
        {
            // This writes into the power box, so clearing that field while the preview refreshes
            // puts "0" back at once.
            DefaultInformation();

            var inConnectors = GetConnectorsFromCanvas(Canvas_IN);
            var outConnectors = GetConnectorsFromCanvas(Canvas_OUT);
            // The preview uses the option name as Model and the database name as Manufacturer. An
            // unparsable power becomes 0.
            var hardOption = new Additional.Device
            {
                Manufacturer = Database_local,
                Model = TextBox_OptName.Text,
                Power = GetDouble(TextBox_Power.Text, 0)
            };

            // Draws the block from the current canvas connectors onto Block_Canvas_Create. An
            // empty list is passed as the last argument.
            CanvasDraw(hardOption, inConnectors, outConnectors, Block_Canvas_Create, new List<string>());
        }

        private void BTN_Test_Block_Click(object sender, RoutedEventArgs e)
        {
            // Performs the same steps as RefreshBlock, so pressing Test gives the same drawing the
            // live preview already shows.
            DefaultInformation();

            var inConnectors = GetConnectorsFromCanvas(Canvas_IN);
            var outConnectors = GetConnectorsFromCanvas(Canvas_OUT);
            var hardOption = new Additional.Device
            {
                Manufacturer = Database_local,
                Model = TextBox_OptName.Text,
                Power = GetDouble(TextBox_Power.Text, 0)
            };

            CanvasDraw(hardOption, inConnectors, outConnectors, Block_Canvas_Create, new List<string>());
        }

        /// <summary>
        /// Maps the 14 connector layer display names to short codes. The Layers argument is not
        /// read. Add would throw on a repeated key, and each key here is distinct.
        /// </summary>
        private Dictionary<string, string> CreateLayers(List<string> Layers)
        {
            var dictionary = new Dictionary<string, string>();
            dictionary.Add("Digital Video", "VideoD");
            dictionary.Add("Analog Video", "VideoA");
            dictionary.Add("Digital Audio", "AudioD");
            dictionary.Add("Analog Audio", "AudioA");
            dictionary.Add("LAN", "LAN");
            dictionary.Add("Control", "CTRL");
            dictionary.Add("Syncronization", "Sync");
            dictionary.Add("Power", "PWR");
            dictionary.Add("Fiber", "Fibre");
            dictionary.Add("Data", "Data");
            dictionary.Add("PoE", "PoE");
            dictionary.Add("Radio Frequency", "RF");
            dictionary.Add("Hybrid", "Hybrid");
            dictionary.Add("Intercom", "Intercom");

            return dictionary;
        }

        /// <summary>
        /// Divides information about inputs and gives weell-sorted sequense of
        /// inputs. Separates J, H, F number from description.
        /// </summary>
        /// <param name="INs"></param>
        private void INs_Info_Divide(string INs)
        {
            // Segments are separated by backslashes. Each segment is split at ':' into a layer and
            // a connector part, which Inputs splits further. For example, "A:2_XLR(Main)" gives
            // layer "A", Number 2, Type "XLR" and Description "Main)".
            var INs_Words = INs.Split('\\'); //ALL Inputs
            SUM_INs = 0;
            for (var x = 0;
                x < INs_Words.Count();
                x++)
            {
                var str = INs_Words[x];
                var input = str.Split(':');
                Layer_INs = input[0];

                List_INs_Layers.Add(Layer_INs);
                // The save path stores "No" for a side with no connectors. This checks the whole
                // string, so when "No" appears anywhere, parsing stops after the first segment's
                // layer is recorded.
                if (INs.Contains("No"))
                    return;
                Inputs(input);
            }
        }

        /// <summary>
        /// Additional function for INs_Info_Divide method
        /// </summary>
        /// <param name="temp_words"></param>
        private void Inputs(string[] temp_words)
        {
            // Expects index 1 to exist and to contain '_' and '('. A segment without them throws
            // IndexOutOfRangeException, and a non-numeric count throws FormatException from
            // Convert.ToInt32.
            var str = temp_words[1];
            temp_words = str.Split('_');

            Number = Convert.ToInt32(temp_words[0]);
            LIST_INS_Numbers.Add(Number + "");
            // SUM_INs adds up the connector counts. Segments "2_…" and "4_…" give 6.
            SUM_INs += Number;

            str = temp_words[1];
            temp_words = str.Split('(');

            Type = temp_words[0];
            LIST_INs.Add(Type);

            // Keeps only the text between the first and second '(' of the segment.
            Description = temp_words[1];
            LIST_INs_Descr.Add(Description);
        }

        /// <summary>
        /// Divides information about outputs and gives weell-sorted sequense of
        /// outputs. Separates J, H, F number from description.
        /// </summary>
        /// <param name="OUTs"></param>
        private void OUTs_Info_Divide(string OUTs)
        {
            // Same parsing as INs_Info_Divide, writing the output lists and SUM_OUTs instead.
            var OUTs_Words = OUTs.Split('\\'); //ALL Outputs
            SUM_OUTs = 0;
            for (var z = 0;
                z < OUTs_Words.Count();
                z++)
            {
                var str = OUTs_Words[z];
                var output = str.Split(':');
                Layer_OUTs = output[0];

                List_OUTs_Layers.Add(Layer_OUTs);
                // The "No" check covers the whole outputs string, as on the inputs side.
                if (OUTs.Contains("No"))
                    return;
                Outputs(output);
            }
        }

        /// <summary>
        /// Additional function for OUTs_Info_Divide method
        /// </summary>
        /// <param name="temp_words"></param>
        private void Outputs(string[] temp_words)
        {
            // Same splitting rules and exceptions as Inputs: count before '_', type before '(',
            // description after it.
            var str = temp_words[1];
            temp_words = str.Split('_');

            Number = Convert.ToInt32(temp_words[0]);
            LIST_OUTS_Numbers.Add(Number + "");
            SUM_OUTs += Number;

            str = temp_words[1];

            temp_words = str.Split('(');
            Type = temp_words[0];
            LIST_OUTs.Add(Type);

            Description = temp_words[1];
            LIST_OUTs_Descr.Add(Description);
        }

        private void AddingToListIns()
        {
        }

        private void AddingToListOuts()
        {
        }

        /// <summary>
        /// Keeps Options_Hard at the column layout the insert expects. If the table has a column
        /// named Height, the table is rebuilt with a Heigth column that takes over the Height
        /// values. Otherwise nothing changes.
        /// </summary>
        private void fixHeight()
        {
            #region CHECKING_HEIGHT_IN_SQLITE

            // Column names come from the reader's schema, so they are found even when the table
            // has no rows.
            List<string> Column = new List<string>();
            using (var conn = new SQLiteConnection(@"Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3"))
            {
                conn.Open();
                using (var mCmd = conn.CreateCommand())
                {
                    mCmd.CommandText = "select * from Options_Hard";
                    mCmd.CommandType = CommandType.Text;
                    using (var myData = mCmd.ExecuteReader())
                    {
                        for (int i = 0;
                            i < myData.FieldCount;
                            i++)
                        {
                            Column.Add(myData.GetName(i));
                        }
                    }
                }
                conn.Close();
            }

            var result_height = Column.Contains("Height");
            #endregion

            if (result_height == false)
            {
            }
            else
            {
                // After the rebuild the table no longer has a Height column, so later saves skip
                // this branch.
                using (var sqlite = new SQLiteConnection(@"Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3"))
                {
                    sqlite.Open();
                    // One command object is reused for each step by changing CommandText. The
                    // steps must run in order: switch foreign keys off, copy to a temp table,
                    // drop, recreate, copy back, drop the temp table, switch foreign keys on. They
                    // are not wrapped in a transaction, so a failure partway can leave only the
                    // temp table holding the rows.
                    using (var c = sqlite.CreateCommand())
                    {
                        //For delete or rename

                        c.CommandText = "PRAGMA foreign_keys = 0";
                        c.CommandType = CommandType.Text;
                        c.ExecuteNonQuery();

                        //Скопировать таблицу
                        c.CommandText = "CREATE TABLE sqlitestudio_temp_table AS SELECT* FROM Options_Hard";
                        c.CommandType = CommandType.Text;
                        // Runs the copy, so every row exists in the temp table before Options_Hard
                        // is dropped.
                        c.ExecuteNonQuery();
                        //Удалить каквую таблицу
                        c.CommandText = "DROP TABLE Options_Hard";
                        c.CommandType = CommandType.Text;
                        c.ExecuteNonQuery();
                        //Создать таблицу как нужно
                        c.CommandText = "CREATE TABLE Options_Hard(\n                        ID INTEGER PRIMARY KEY AUTOINCREMENT,\n                        Manufacturer STRING,\n                    Model STRING,\n                        Manuf STRING  DEFAULT[No],\n                    Mod STRING  DEFAULT[No],\n                    OptName STRING,\n                        INs STRING,\n                    OUTs STRING,\n                        Comment STRING,\n                    Width DOUBLE  DEFAULT 0,\n                    Heigth DOUBLE  DEFAULT 0,\n                    Depth DOUBLE  DEFAULT 0,\n                    Power DOUBLE  DEFAULT 0,\n                    Counter_Options STRING  DEFAULT[No]\n                        );";
                        c.CommandType = CommandType.Text;
                        // The recreated table has AUTOINCREMENT IDs and defaults of 0 for sizes
                        // and power.
                        c.ExecuteNonQuery();
                        //Запросом все записи залить в новую таблицу
                        c.CommandText = "INSERT INTO Options_Hard(\n                        ID,\n                        Manufacturer,\n                        Model,\n                        Manuf,\n                        Mod,\n                        OptName,\n                        INs,\n                        OUTs,\n                        Comment,\n                        Width,\n                        Heigth,\n                        Depth,\n                        Power,\n                        Counter_Options\n                    )\n                    SELECT ID,\n                        Manufacturer,\n                        Model,\n                        Manuf,\n                        Mod,\n                        OptName,\n                        INs,\n                        OUTs,\n                        Comment,\n                        Width,\n                        Height,\n                        Depth,\n                        Power,\n                        Counter_Options\n                    FROM sqlitestudio_temp_table;";
                        c.CommandType = CommandType.Text;
                        // IDs are copied explicitly, so existing rows keep their IDs. The old
                        // Height values land in Heigth.
                        c.ExecuteNonQuery();
                        //Удалить времянку
                        c.CommandText = "DROP TABLE sqlitestudio_temp_table";
                        c.CommandType = CommandType.Text;
                        c.ExecuteNonQuery();

                        //For delete or rename
                        c.CommandText = "PRAGMA foreign_keys = 1";
                        c.CommandType = CommandType.Text;
                        c.ExecuteNonQuery();
                    }
                    sqlite.Close();
                }
            }
        }

        /// <summary>
        /// Executes when you push Add_To_Base button
        /// </summary>
        private void BTN_Add_To_Base_Click(object sender, RoutedEventArgs e)
        {
            // Performs the same defaulting as DefaultInformation, so the saved power and comment
            // are never blank.
            if (string.IsNullOrEmpty(TextBox_Power.Text))
            {
                TextBox_Power.Text = "0";
            }

            if (string.IsNullOrEmpty(Comment_TextBox.Text))
            {
                Comment_TextBox.Text = "No comments";
            }

            // The table layout is settled before any count, delete or insert touches Options_Hard.
            fixHeight();

            // заполняем входы
            var inConnectors = GetConnectorsFromCanvas(Canvas_IN);
            // The input and output connector strings are built from the canvas rows at the moment
            // of saving.
            INs = GetConnectorsStringFromList(inConnectors);
            // заполняем выходы
            var outConnectors = GetConnectorsFromCanvas(Canvas_OUT);
            OUTs = GetConnectorsStringFromList(outConnectors);

            // Clears the shared row-control lists after the strings are built. The strings no
            // longer depend on them.
            InsInfo.Clear();
            OutsInfo.Clear();

            Layer_Input.Clear();
            Quantity_Input.Clear();
            Connector_Input.Clear();
            Description_Input.Clear();

            Layer_Output.Clear();
            Quantity_Output.Clear();
            Connector_Output.Clear();
            Description_Output.Clear();

            _optName = TextBox_OptName.Text;
            // The count uses the model from the constructor and the name as typed now. The name
            // match ignores case, so "Opt1" and "opt1" count as the same option.
            var counter = CheckIfDeviceExists(_manufacturer, Table_local, _model, _optName);
            try
            {
                if (counter != 0)
                {
                    MessageBox.Show("Hard Option " +
                                    _optName + " is already in database");
                    // A Yes answer removes the existing rows and falls through to the insert, so
                    // modifying means deleting and re-adding with a new ID. A No answer leaves the
                    // database untouched.
                    var messageBoxResult = MessageBox.Show("Do you really want to modify option?",
                        "Information",
                        MessageBoxButton.YesNo);
                    switch (messageBoxResult)
                    {
                        // нету - выход. есть - очищай
                        case MessageBoxResult.Yes:

                            using (var conn2 = new SQLiteConnection(@"Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3"))
                            {
                                conn2.Open();
                                using (var mCmd = conn2.CreateCommand())
                                {
                                    // The delete matches the rows the count above found: Model
                                    // exactly, OptName without regard to case.
                                    mCmd.CommandText = "DELETE FROM Options_Hard WHERE Model=@model AND OptName = @optName COLLATE NOCASE";
                                    mCmd.Parameters.AddWithValue("@model", _model);
                                    mCmd.Parameters.AddWithValue("@optName", _optName);
                                    mCmd.CommandType = CommandType.Text;
                                    mCmd.ExecuteNonQuery();
                                }
                                conn2.Close();
                            }
                            break;

                        case MessageBoxResult.No:
                            return;
                    }
                }

                using (var conn = new SQLiteConnection(@"Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3"))
                {
                    conn.Open();
                    using (var mCmd = conn.CreateCommand())
                    {
                        // An empty side is stored as "No", the marker the parsing methods stop on.
                        if (INs.Equals(""))
                        {
                            INs = "No";
                        }

                        if (OUTs.Equals(""))
                        {
                            OUTs = "No";
                        }

                        // Manuf and Mod repeat the manufacturer and model values. Width, Heigth
                        // and Depth are written as 0, and Counter_Options as "No".
                        mCmd.CommandText = "INSERT INTO Options_Hard (Manufacturer,Model,Comment,Manuf,Mod,OptName,INs,OUTs,Width,Heigth,Depth,Power,Counter_Options) VALUES (@manufacturer,@model,@comment,@manufacturer,@model,@optName,@ins,@outs,'0','0','0',@power,'No')";
                        mCmd.Parameters.AddWithValue("@manufacturer", _manufacturer);
                        mCmd.Parameters.AddWithValue("@model", _model);
                        mCmd.Parameters.AddWithValue("@comment", Comment_TextBox.Text);
                        mCmd.Parameters.AddWithValue("@optName", _optName);
                        mCmd.Parameters.AddWithValue("@ins", INs);
                        mCmd.Parameters.AddWithValue("@outs", OUTs);
                        // Power is stored as the box text. PreviewTextInput allows only digits and
                        // dots, so this is usually numeric-looking text.
                        mCmd.Parameters.AddWithValue("@power", TextBox_Power.Text);
                        mCmd.CommandType = CommandType.Text;
                        mCmd.ExecuteNonQuery();
                    }
                    conn.Close();
                }

                _optionsExists = true;

                //Saving information about hard option in the device tables
                if (_optionsExists)
                {
                    // These values are placed inside quoted SQL text instead of parameters, so
                    // single quotes are doubled to keep each value within its quotes. For example,
                    // O'Brien becomes O''Brien. Null becomes an empty string.
                    var safeTable = (Table_local ?? "").Replace("'", "''");
                    var safeManufacturer = (Database_local ?? "").Replace("'", "''");
                    var safeModel = (_model ?? "").Replace("'", "''");
                    // Flags user-added rows of this manufacturer and model in the device table, so
                    // the device is shown as having hard options.
                    SoftDatabase.RunQuery(@"Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3", $"UPDATE '{safeTable}' SET Options_Hard = 'Yes' WHERE Manufacturer = '{safeManufacturer}' AND Model = '{safeModel}' AND User = 'Yes'");
                    // Sets the same flag on the matching rows of Full_Table.
                    SoftDatabase.RunQuery(@"Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3", $"UPDATE 'Full_Table' SET Options_Hard = 'Yes' WHERE Manufacturer = '{safeManufacturer}' AND Model = '{safeModel}' AND User = 'Yes'");
                }

                MessageBox.Show(_optName + " was added to database");
            }
            catch (Exception)
            {
                // Any exception thrown by the delete, insert or flag updates ends here with one
                // generic message. Steps that already completed are not undone.
                MessageBox.Show("Something is wrong with  hard option. Operation stopped.");
            }
        }

        private bool ReturnOptionExists()
        {
            return _optionsExists;
        }

        /// <summary>
        /// Returns the number of matching hard options
        /// </summary>
        /// <param name="Database"></param>
        /// <param name="Table"></param>
        /// <param name="Device"></param>
        /// <param name="OptName"></param>
        /// <returns></returns>
        private int CheckIfDeviceExists(string Database, string Table, string Device, string OptName)
        {
            // Counts the Options_Hard rows whose Model equals Device exactly and whose OptName
            // matches OptName without regard to case. The database file is named by the Database
            // argument. The Table argument is not part of the query.
            int counter;
            using (var conn = new SQLiteConnection(@"Data Source=" + _addressOfBases + "\\" + Database + ".xml;Version=3"))
            {
                conn.Open();
                using (var mCmd = conn.CreateCommand())
                {
                    mCmd.CommandText = "SELECT count(*) FROM Options_Hard WHERE Model = @device AND OptName = @optName COLLATE NOCASE";
                    mCmd.Parameters.AddWithValue("@device", Device);
                    mCmd.Parameters.AddWithValue("@optName", OptName);
                    mCmd.CommandType = CommandType.Text;
                    // ExecuteScalar returns the single count value, converted to int. Zero means
                    // no match.
                    counter = Convert.ToInt32(mCmd.ExecuteScalar());
                    mCmd.ExecuteNonQuery();
                }
                conn.Close();
            }

            return counter;
        }

        #region CONTROLS

        private void TextBox_OptName_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();

            // Each replacement below that changes the text sets Text again and re-enters this
            // handler. The nesting ends once none of the four characters is left.
            int caret = TextBox_OptName.CaretIndex;
            // Each character becomes a single underscore, so the length stays the same and the
            // saved caret position remains valid. For example, "a?b" becomes "a_b".
            TextBox_OptName.Text = TextBox_OptName.Text.Replace("?", "_");
            TextBox_OptName.Text = TextBox_OptName.Text.Replace("\"", "_");
            TextBox_OptName.Text = TextBox_OptName.Text.Replace("'", "_");
            TextBox_OptName.Text = TextBox_OptName.Text.Replace("|", "_");
            // Setting Text moves the caret, so it is put back where the user was typing.
            TextBox_OptName.CaretIndex = caret;
            RefreshBlock();
        }

        private void TextBox_Power_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();
            RefreshBlock();
        }

        private void Comment_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();
        }

        /// <summary>
        /// Rejects typed text that contains anything besides digits and dots, so letters, commas
        /// and signs never reach the power box.
        /// </summary>
        private void TextBox_Power_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsDigitsAllowed(e.Text);
        }

        private static bool IsDigitsAllowed(string text)
        {
            // Matches any run of characters outside 0-9 and '.'. Input passes only when there is
            // no such run. "12.5" passes and "1,5" does not. The filter does not limit how many
            // dots are entered.
            var NotDigitRegex = new Regex("[^0-9.]+");
            return !NotDigitRegex.IsMatch(text);
        }

        private void TextBox_Power_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks the space key at the key level, separately from the text filter.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Each click appends one connector row to its canvas. The rows are read back by
        /// GetConnectorsFromCanvas when previewing and saving.
        /// </summary>
        private void AddInBTN_Click(object sender, RoutedEventArgs e)
        {
            AddUCtoCanvas(Canvas_IN);
        }

        private void AddOutBTN_Click(object sender, RoutedEventArgs e)
        {
            AddUCtoCanvas(Canvas_OUT);
        }
        #endregion
    }
}
