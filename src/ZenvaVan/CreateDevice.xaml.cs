/*
 * Provides a WPF window for entering a new device, or editing a stored one, in a device database
 * kept as a SQLite file named after the manufacturer with an .xml extension. The constructors fill
 * the size pickers, choose inch or metric display from the saved setting, and set up the input and
 * output connector canvases. For an existing device the stored sizes are converted to the display
 * unit. The field handlers clean the text and redraw a preview block. The Add button converts the
 * sizes back to millimetres and writes the device into the chosen table. Separate buttons store
 * per-device parameter values in Parameters.sqlite3 and copy the database file into a shared
 * library folder, rewriting its Manufacturer columns.
 */
using ElmeDor;
using ElmeDor.Additional;
using ElmeDor.Properties;
using ElmeDor.SQLite;
using ElmeDor.UserControls;
using ElmeDor.WPF;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenvaVan
{
    /// <summary>
    ///     Логика взаимодействия для CreateDevice.xaml
    /// </summary>
    public partial class CreateDevice : Window
    {
        /// <summary>
        /// Layer names taken from the keys of Layers.GetLayers(); used as the item list of each
        /// layer combo box built for an output row. Static, so every window shares it, and both
        /// constructors clear and reload it.
        /// </summary>
        static List<string> _layers = new List<string>();

        /// <summary>
        /// Per-row control lists for connector rows. Index i in each list refers to the same row.
        /// They are static and so outlive a window; the first constructor empties them so rows from
        /// an earlier window don't carry over.
        /// </summary>
        private static List<ComboBox> Layer_Input = new List<ComboBox>();
        private static List<TextBox> Quantity_Input = new List<TextBox>();
        private static List<TextBox> Connector_Input = new List<TextBox>();
        private static List<TextBox> Description_Input = new List<TextBox>();
        private static List<Button> Button_Add_Input = new List<Button>();
        private static List<Button> Button_Delete_Input = new List<Button>();
        /// <summary>
        /// Offset counters hold the index of the next row to be built; a row's vertical margin is
        /// derived from it.
        /// </summary>
        private static List<int> Offset_In_Counter = new List<int>();
        private static List<ComboBox> Layer_Output = new List<ComboBox>();
        private static List<TextBox> Quantity_Output = new List<TextBox>();
        private static List<TextBox> Connector_Output = new List<TextBox>();
        private static List<TextBox> Description_Output = new List<TextBox>();
        private static List<int> Offset_Out_Counter = new List<int>();
        private static List<int> InsInfo = new List<int>();
        private static List<int> OutsInfo = new List<int>();
        /// <summary>
        /// Database name, table name and folder passed to the constructor. Static, so the last
        /// opened window's values are the ones every handler reads.
        /// </summary>
        private static string Database_local = "";
        private static string Table_local = "";
        private static string INs = "";
        private static string OUTs = "";
        private static string _addressOfBases = "";
        private static int Offset_Int_Counter = 0;
        /// <summary>
        /// Multiplier from millimetres to inches (1 / 25.4), used when a stored device is shown in
        /// inches.
        /// </summary>
        private static double mmToInchValue = 0.039370078740157;
        private static int Offset_Int_Counter_Out = 0;
        /// <summary>
        /// Connector rows drawn on each canvas for a new device; the editing constructor uses twice
        /// the larger connector count instead.
        /// </summary>
        private static int _quantityOfStrings = 20;
        private static bool _optionsExists;

        public List<Connector> outputConnectors = new List<Connector>();
        /// <summary>
        /// Item lists behind the width and height combo boxes. They are static, so they are cleared
        /// before filling; otherwise each new window would append a second set of entries.
        /// </summary>
        private static List<string> widthComboBoxList = new List<string>();
        private static List<string> heightComboBoxList = new List<string>();


        /// <summary>
        /// Parses text with either a comma or a dot as the decimal mark. For example, "2,5" becomes
        /// "2.5" and then 2.5. Text that does not parse gives 0, the value TryParse leaves in
        /// result.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {
            value = value.Replace(",", ".");
            double result;

            // A fixed dot separator makes the parse independent of the machine's culture.
            double.TryParse(value, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." }, out result);

            return result;

        }

        /// <summary>
        /// Millimetres per inch, used to turn inch input back into stored millimetres.
        /// </summary>
        private double inchValue = 25.4;
        /// <summary>
        /// While true, the two combo box SelectionChanged handlers return at once, so setting their
        /// item sources cannot overwrite the size text boxes.
        /// </summary>
        private bool initial = false;

        /// <summary>
        /// Builds the window for a new device. The manufacturer field starts as the database name,
        /// which BTN_Add_To_Base_Click also uses as the Manufacturer in its option queries. The
        /// option and import buttons stay disabled until the device has been saved once.
        /// </summary>
        public CreateDevice(string Database, string Table, string _addressOfBases_From_Outer)
        {
            InitializeComponent();
            widthComboBoxList.Clear();
            heightComboBoxList.Clear();
            // Set before the item sources are assigned and cleared afterwards, so that the
            // selection handlers ignore any events raised while the lists are bound.
            initial = true;
            fillWidthComboBox(widthComboBoxList);
            fillHeightComboBox(heightComboBoxList);
            Width_ComboBox.ItemsSource = widthComboBoxList;
            Height_ComboBox.ItemsSource = heightComboBoxList;
            initial = false;
            TextBox_ShortName.Text = Database;
            AddSoft_BTN.IsEnabled = false;
            AddHard_BTN.IsEnabled = false;
            Button_Base_Import.IsEnabled = false;
            SP_Dim_Units_Add.IsEnabled = true;
            SP_Dim_Units_Add.Visibility = Visibility.Visible;
            // The unit is read only here. Switching the radio button later saves the setting but
            // changes no value, hence the prompt to reopen the window.
            var systemSettings = Settings.Default.SystemSettings;
            if (systemSettings == "Inches")
            {
                Inches_RBTN.IsChecked = true;
            }
            else
            {
                Metric_RBTN.IsChecked = true;
            }


            _layers.Clear();
            _layers = ElmeDor.Layers.Layers.GetLayers().Keys.ToList();

            // Draws the empty connector rows on both canvases. The counters and control lists are
            // then reset because they are static.
            CanvasMethods.CanvasRedrawUC(_quantityOfStrings, Canvas_IN);
            CanvasMethods.CanvasRedrawUC(_quantityOfStrings, Canvas_OUT);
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
            // Stored in statics that the save, option, parameter and import handlers read later.
            _addressOfBases = _addressOfBases_From_Outer;
            Database_local = Database;
            Table_local = Table;
        }

        /// <summary>
        /// Builds the window for editing an existing device. It converts its sizes for the display
        /// unit, rebuilds its connectors on the canvases, fills the fields, then draws the preview
        /// and loads its parameters. The save and test buttons start disabled; SetButton enables
        /// them once the text handlers see name, model and system name filled.
        /// </summary>
        public CreateDevice(string Database, string Table, string _addressOfBases_From_Outer, Device dv)
        {
            InitializeComponent();
            widthComboBoxList.Clear();
            heightComboBoxList.Clear();
            fillWidthComboBox(widthComboBoxList);
            fillHeightComboBox(heightComboBoxList);
            Width_ComboBox.ItemsSource = widthComboBoxList;
            Height_ComboBox.ItemsSource = heightComboBoxList;
            var systemSettings = Settings.Default.SystemSettings;
            if (systemSettings == "Inches")
            {
                Inches_RBTN.IsChecked = true;
                // Each size is converted on its own, so one that is not a number leaves the others
                // converted.
                try
                {
                    // Stored millimetres become inches rounded to one place. For example, 483 ×
                    // 0.03937 = 19.016, which shows as "19"; getWidth maps "19" back to exactly
                    // 483, so a 19-inch width survives an edit.
                    dv.Width = Math.Round(Convert.ToDouble(dv.Width, System.Globalization.CultureInfo.InvariantCulture) * mmToInchValue, 1).ToString();
                    dv.Width = dv.Width.Replace(",", ".");
                }
                catch (Exception)
                {
                }
                try
                {
                    // 1U, 2U and 3U show as the heights getHeight saves back as 44, 88 and 132 mm.
                    double height = Convert.ToDouble(dv.Height, System.Globalization.CultureInfo.InvariantCulture);
                    dv.Height = height == 44 ? "1.75" : height == 88 ? "3.5" : height == 132 ? "5.25" : Math.Round(height * mmToInchValue, 1).ToString();
                    dv.Height = dv.Height.Replace(",", ".");
                }
                catch (Exception)
                {
                }
                try
                {
                    dv.Depth = Math.Round(Convert.ToDouble(dv.Depth, System.Globalization.CultureInfo.InvariantCulture) * mmToInchValue, 1).ToString();
                    dv.Depth = dv.Depth.Replace(",", ".");
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Metric_RBTN.IsChecked = true;
            }


            _layers.Clear();
            _addressOfBases = _addressOfBases_From_Outer;
            Database_local = Database;
            Table_local = Table;

            // Parses the stored connector strings into lists. The empty list is passed for the
            // second argument, as in every other call in this window.
            List<Connector> ConnInput = BlockCalculations.GetConnectors(dv.INs, new List<string>());
            List<Connector> ConnOutput = BlockCalculations.GetConnectors(dv.OUTs, new List<string>());
            _layers = ElmeDor.Layers.Layers.GetLayers().Keys.ToList();
            int totalConns;
            // Sizes both canvases to twice the larger connector count. For example, 3 inputs and 5
            // outputs give 10 rows on each canvas.
            totalConns = ConnInput.Count > ConnOutput.Count ? ConnInput.Count * 2 : ConnOutput.Count * 2;
            CanvasMethods.CanvasRedrawUC(totalConns, Canvas_IN);
            CanvasMethods.CanvasRedrawUC(totalConns, Canvas_OUT);

            BTN_Add_To_Base.IsEnabled = false;
            BTN_Test_Block.IsEnabled = false;
            Button_Base_Import.IsEnabled = false;
            TextBox_ShortName.Text = dv.Manufacturer;
            TextBox_ShortModel.Text = dv.Model;
            TextBox_Sysname.Text = dv.Sysname;

            TextBox_Width.Text = dv.Width;
            TextBox_Height.Text = dv.Height;
            TextBox_Depth.Text = dv.Depth;
            TextBox_Power.Text = dv.Power.ToString().Replace(",", ".");
            Comment_TextBox.Text = dv.Comment;

            
            // Connectors are added after the redraw, so they land on the freshly sized canvases.
            CanvasMethods.CanvasAddConnector(ConnInput, Canvas_IN);
            CanvasMethods.CanvasAddConnector(ConnOutput, Canvas_OUT);
            
            // The preview is drawn before the parameters load. Both read the text fields set just
            // above.
            RefreshBlock();
            ParametersLoad();
        }

        private void Combobox_Layer_Input_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// Redraws the preview block. Empty fields are defaulted first, then the connectors are
        /// read back from both canvases and the device is built from the fields, with sizes already
        /// in millimetres through getWidth, getHeight and getDepth.
        /// </summary>
        public void RefreshBlock()
        {
            DefaultInformation();
            var connInfoIn = CanvasMethods.GetConnectorsFromCanvas(Canvas_IN);

            var connInfoOut = CanvasMethods.GetConnectorsFromCanvas(Canvas_OUT);

            Device dv = GetDeviceInfo();
            CanvasClass.CanvasDraw(dv, connInfoIn, connInfoOut, Block_Canvas_Create, new List<string>());
        }

        /// <summary>
        /// Performs the same steps as RefreshBlock.
        /// </summary>
        public void RefreshBlockMoveUC()
        {
            DefaultInformation();
            var connInfoIn = CanvasMethods.GetConnectorsFromCanvas(Canvas_IN);
            var connInfoOut = CanvasMethods.GetConnectorsFromCanvas(Canvas_OUT);
            Device dv = GetDeviceInfo();
            CanvasClass.CanvasDraw(dv, connInfoIn, connInfoOut, Block_Canvas_Create, new List<string>());
        }

        /// <summary>
        /// Reads the output connectors from the canvas, keeps them in the public outputConnectors
        /// field and returns them.
        /// </summary>
        public List<Connector> GetCanvasConnectorsOut()
        {
            outputConnectors = CanvasMethods.GetConnectorsFromCanvas(Canvas_OUT);
            return outputConnectors;
        }

        /// <summary>
        /// Builds a Device from the text fields only. Connector strings are not set here;
        /// BTN_Add_To_Base_Click adds them. Power falls back to 0 when its text does not parse.
        /// </summary>
        private Device GetDeviceInfo()
        {
            Device returnValue = new Device();
            returnValue.Manufacturer = TextBox_ShortName.Text;
            returnValue.Model = TextBox_ShortModel.Text;
            returnValue.Sysname = TextBox_Sysname.Text;
            returnValue.Power = GetDouble(TextBox_Power.Text, 0);
            returnValue.Width = getWidth();
            returnValue.Height = getHeight();
            returnValue.Depth = getDepth();
            returnValue.Comment = Comment_TextBox.Text;
            return returnValue;
        }

        private void BTN_Test_Block_Click(object sender, RoutedEventArgs e)
        {
            RefreshBlock();
        }

        private void BTN_Add_TB_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BTN_Add_TB_Out_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Builds the four controls of one output row. Each name ends with the 1-based row number,
        /// and each row sits 60 units below the previous one. For example, row 0 has top margin
        /// -235 and row 2 has -115. Their left margins set the column.
        /// </summary>
        private void Button_Add_Line_output_Click(object sender, RoutedEventArgs e)
        {
            var combobox_layer = new ComboBox
            {
                Name = "Combobox_Layer_Output_" + (Offset_Int_Counter_Out + 1),
                ItemsSource = _layers,
                Height = 22,
                Width = 65,
                Margin = new Thickness(-226, -235 + 60 * Offset_Int_Counter_Out, 10, 10)
            };

            var textbox_quantity = new TextBox()
            {
                Name = "TextBox_Quantity_Out_" + (Offset_Int_Counter_Out + 1),
                Height = 23,
                Width = 53,
                Margin = new Thickness(-71, -235 + 60 * Offset_Int_Counter_Out, 10, 10)
            };
            var textbox_conn = new TextBox()
            {
                Name = "TextBox_Conn_Output_" + (Offset_Int_Counter_Out + 1),
                Height = 23,
                Width = 70,
                Margin = new Thickness(84, -235 + 60 * Offset_Int_Counter_Out, 10, 10)
            };
            var textbox_description = new TextBox()
            {
                Name = "TextBox_Descr_Output_" + (Offset_Int_Counter_Out + 1),
                Height = 23,
                Width = 107,
                Margin = new Thickness(286, -235 + 60 * Offset_Int_Counter_Out, 10, 10)
            };
            // Appended in the same order to the four output lists so one index addresses all
            // controls of a row; the counter then moves to the next row.
            Layer_Output.Add(combobox_layer);

            Quantity_Output.Add(textbox_quantity);

            Connector_Output.Add(textbox_conn);

            Description_Output.Add(textbox_description);
            Offset_Int_Counter_Out++;
        }

        /// <summary>
        /// Removes the element at index Offset_Int_Counter - 1 from each of the six input row
        /// lists.
        /// </summary>
        private void Button_Delete_Input_Click(object sender, RoutedEventArgs e)
        {
            Layer_Input.RemoveAt(Offset_Int_Counter - 1);
            Quantity_Input.RemoveAt(Offset_Int_Counter - 1);
            Connector_Input.RemoveAt(Offset_Int_Counter - 1);
            Description_Input.RemoveAt(Offset_Int_Counter - 1);
            Button_Add_Input.RemoveAt(Offset_Int_Counter - 1);
            Button_Delete_Input.RemoveAt(Offset_Int_Counter - 1);
        }

        /// <summary>
        /// Fills empty size and power fields with "0" and an empty comment with "No comments", so
        /// parsing and the stored record always have a value.
        /// </summary>
        private void DefaultInformation()
        {
            if (string.IsNullOrEmpty(TextBox_Width.Text))
                TextBox_Width.Text = "0";
            if (string.IsNullOrEmpty(TextBox_Depth.Text))
                TextBox_Depth.Text = "0";
            if (string.IsNullOrEmpty(TextBox_Height.Text))
                TextBox_Height.Text = "0";
            if (string.IsNullOrEmpty(TextBox_Power.Text))
                TextBox_Power.Text = "0";
            if (string.IsNullOrEmpty(Comment_TextBox.Text))
                Comment_TextBox.Text = "No comments";
        }

        /// <summary>
        /// Saves the device into Table_local. Fields are defaulted and read, and connectors are
        /// serialised from both canvases. If the model already exists in some table, the user is
        /// asked before the old row is removed. Then the row is inserted, its option flags are set,
        /// and the option and import buttons are enabled.
        /// </summary>
        private void BTN_Add_To_Base_Click(object sender, RoutedEventArgs e)
        {
            DefaultInformation();

            Device device = GetDeviceInfo();

            var connInInfo = CanvasMethods.GetConnectorsFromCanvas(Canvas_IN);
            // The canvas connectors are turned into the string form the table stores in the INs
            // and OUTs fields.
            device.INs = BlockCalculations.GetConnectorsStringFromList(connInInfo);

            var connOutInfo = CanvasMethods.GetConnectorsFromCanvas(Canvas_OUT);
            device.OUTs = BlockCalculations.GetConnectorsStringFromList(connOutInfo);


            // Lists the device tables of the database by excluding SQLite's own table and the
            // named option, backup, parameter and full tables, in name order.
            var sqlGetAllTables =
                "SELECT name " +
                " FROM sqlite_master" +
                " WHERE type='table'" +
                " AND name IS NOT 'sqlite_sequence'" +
                " AND name IS NOT 'Options'" +
                " AND name IS NOT 'Options_Hard'" +
                " AND name IS NOT 'Full_Table'" +
                " AND name IS NOT 'Options_Backup'" +
                " AND name IS NOT 'Parameters'" +
                " AND name IS NOT 'OptionsHard_Backup'" +
                " ORDER BY name";
            var sqlReturnColumn = "name";
            List<string> lists =
                SQLiteMethods.ReturnList(_addressOfBases, Database_local, sqlGetAllTables, sqlReturnColumn);
            var result = new List<string>();
            // Collects every table that already holds a device with this model.
            foreach (var t in lists)
            {
                var doesExist = SQLiteMethods.CheckIfDeviceExistsInTable(_addressOfBases, Database_local, t,
                    device.Model);
                if (doesExist) result.Add(t);
            }

            try
            {
                // Same table: after confirmation, the old row is removed and re-inserted below, so
                // a save acts as an update.
                if (result.Contains(Table_local))
                {
                    MessageBox.Show(
                        "The device " + getModel() + " is already in the Database",
                        "Information");
                    var result1 = MessageBox.Show("Do you really want to modify " + getModel() + "?",
                        "Information", MessageBoxButton.YesNo);
                    if (result1 == MessageBoxResult.No) return;
                    SQLiteMethods.RemoveDeviceFromTable(_addressOfBases, Database_local, Table_local,
                        TextBox_ShortModel.Text);
                }
                else if (!result.Contains(Table_local) && result.Count > 0)
                {
                    // The model sits in a different table. Only the first such table in name order
                    // is offered and cleared before the insert into the current table.
                    var result1 = MessageBox.Show(
                        $"This device is in another table {result.ElementAt(0)}. Do you want to modify it?", "Information",
                        MessageBoxButton.YesNo);
                    if (result1 == MessageBoxResult.No) return;
                    SQLiteMethods.RemoveDeviceFromTable(_addressOfBases, Database_local, result.ElementAt(0),
                        TextBox_ShortModel.Text);
                }

                // Reached for a new model or after a confirmed removal; answering No returns
                // earlier and leaves the database unchanged.
                SQLiteMethods.InsertDeviceToTable(_addressOfBases, Database_local, Table_local, device);

                // The same .xml file is opened as a SQLite version 3 database to read any option
                // rows already stored for this manufacturer and model.
                var connection =
                    string.Format("Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3");
                var hardOptionsQuery =
                    $"select * from Options_Hard WHERE Manufacturer='{Database_local}' and Model='{getModel()}'";
                var Options_Hard = SQLiteMethods.GetHardOptions(connection, hardOptionsQuery);
                var softOptionsQuery =
                    $"select * from Options WHERE Manufacturer='{Database_local}' and Model='{getModel()}'";
                var Options = SQLiteMethods.GetSoftOptions(connection, softOptionsQuery);

                // Marks the Options and Options_Hard columns of the device row as 'Yes' when
                // option rows exist; only rows with User = 'Yes' are updated.
                if (Options.Count > 0)
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3",
                        $"UPDATE {Table_local} SET Options = 'Yes' WHERE Manufacturer = '{Database_local}' AND Model = '{getModel()}' AND User = 'Yes'");

                if (Options_Hard.Count > 0)
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\" + Database_local + ".xml;Version=3",
                        $"UPDATE {Table_local} SET Options_Hard = 'Yes' WHERE Manufacturer = '{Database_local}' AND Model = '{getModel()}' AND User = 'Yes'");

                MessageBox.Show(Database_local + " " + getModel() + " was added to database");

                // Options and import need the device to exist in the database, so they open up
                // only after a successful save.
                AddSoft_BTN.IsEnabled = true;
                AddHard_BTN.IsEnabled = true;
                Button_Base_Import.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Any failure in the checks, removal or insert shows the message and closes the
                // window.
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        private string getModel()
        {
            return TextBox_ShortModel.Text;
        }
       
        /// <summary>
        /// Returns the width in millimetres as text. In inch mode "19" maps to the fixed 483, and
        /// other values are multiplied by 25.4 (for example, "10" becomes 254). Metric text is
        /// returned unchanged.
        /// </summary>
        private string getWidth()
        {
            if (Inches_RBTN.IsChecked == true && TextBox_Width.Text == "19")
            {
                return 483.ToString();

            }
            else if(Inches_RBTN.IsChecked == true && TextBox_Width.Text != "19")
            {
                // Replacing a comma keeps the stored number dot-separated when the culture formats
                // decimals with commas.
                return (GetDouble(TextBox_Width.Text, 0) * inchValue).ToString().Replace(",", ".");
            }
            else
            {
                return TextBox_Width.Text;
            }
        }

        /// <summary>
        /// Returns the height in millimetres as text. Metric text passes through. In inch mode,
        /// 1.75, 3.5 and 5.25 (1U to 3U) map to 44, 88 and 132.
        /// </summary>
        private string getHeight()
        {
            if (Metric_RBTN.IsChecked == true)
            {
                return TextBox_Height.Text;
            }
            else if (Inches_RBTN.IsChecked == true && TextBox_Height.Text == "1.75")
            {
                return 44.ToString();
            }
            else if (Inches_RBTN.IsChecked == true && TextBox_Height.Text == "3.5")
            {
                return 88.ToString();
            }
            else if (Inches_RBTN.IsChecked == true && TextBox_Height.Text == "5.25")
            {
                
                return 132.ToString();
            }
            else
            {
                // Any other inch value is multiplied by 25.4; for example, 2 becomes 50.8.
                return (GetDouble(TextBox_Height.Text, 0) * inchValue).ToString().Replace(",", ".");
            }
        }

        /// <summary>
        /// Returns the depth in millimetres as text, multiplying inch input by 25.4 and passing
        /// metric text through.
        /// </summary>
        private string getDepth()
        {
            if (Inches_RBTN.IsChecked == true)
            {
                return (GetDouble(TextBox_Depth.Text, 0) * inchValue).ToString().Replace(",", ".");
            }
            else return TextBox_Depth.Text;
        }

        private string getPower()
        {
            return TextBox_Power.Text;
        }
        private string getComment()
        {
            return Comment_TextBox.Text;
        }

        private void TextBox_ShortName_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TextBox_ShortName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void OnCancelCommand(object sender, DataObjectEventArgs e)
        {
            e.CancelCommand();
        }

        private void IgnorePaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Both Add and Test are enabled only while manufacturer, model and system name are all
        /// non-empty.
        /// </summary>
        private void SetButton()
        {
            BTN_Add_To_Base.IsEnabled = !TextBox_ShortName.Text.Equals("") && !TextBox_ShortModel.Text.Equals("") &&
                                        !TextBox_Sysname.Text.Equals("");
            BTN_Test_Block.IsEnabled = !TextBox_ShortName.Text.Equals("") && !TextBox_ShortModel.Text.Equals("") &&
                                       !TextBox_Sysname.Text.Equals("");
        }

        /// <summary>
        /// Replaces ?, ", ' and | in the manufacturer with underscores. Because of this the name
        /// can be placed in the quoted values of the SQL strings in this window.
        /// </summary>
        private void TextBox_ShortName_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();
            // Assigning Text moves the caret, so it is saved and put back. Each replacement swaps
            // one character for one, so the saved position stays valid.
            var offset = TextBox_ShortName.CaretIndex;
            TextBox_ShortName.Text = TextBox_ShortName.Text.Replace("?", "_");
            TextBox_ShortName.Text = TextBox_ShortName.Text.Replace("\"", "_");
            TextBox_ShortName.Text = TextBox_ShortName.Text.Replace("'", "_");
            TextBox_ShortName.Text = TextBox_ShortName.Text.Replace("|", "_");
            TextBox_ShortName.CaretIndex = offset;
        }
        

        /// <summary>
        /// Replaces ?, ", ' and | in the model with underscores, redraws the preview and reloads
        /// the parameters, which are looked up by manufacturer and model.
        /// </summary>
        private void TextBox_ShortModel_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();
            var offset = TextBox_ShortModel.CaretIndex;
            TextBox_ShortModel.Text = TextBox_ShortModel.Text.Replace("?", "_");
            TextBox_ShortModel.Text = TextBox_ShortModel.Text.Replace("\"", "_");
            TextBox_ShortModel.Text = TextBox_ShortModel.Text.Replace("'", "_");
            TextBox_ShortModel.Text = TextBox_ShortModel.Text.Replace("|", "_");
            TextBox_ShortModel.CaretIndex = offset;
            RefreshBlock();
            ParametersLoad();
        }

        /// <summary>
        /// Applies the same character replacement to the system name and redraws the preview.
        /// </summary>
        private void TextBox_Sysname_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButton();
            var offset = TextBox_Sysname.CaretIndex;
            TextBox_Sysname.Text = TextBox_Sysname.Text.Replace("?", "_");
            TextBox_Sysname.Text = TextBox_Sysname.Text.Replace("\"", "_");
            TextBox_Sysname.Text = TextBox_Sysname.Text.Replace("'", "_");
            TextBox_Sysname.Text = TextBox_Sysname.Text.Replace("|", "_");
            TextBox_Sysname.CaretIndex = offset;
            RefreshBlock();
        }

        private void TextBox_Width_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Turns a comma into a dot for text that reaches the box other than by typing, since
            // typed commas are already blocked by the preview handler. GetDouble and the exact
            // "1.75"-style comparisons depend on the dot.
            TextBox_Width.Text = TextBox_Width.Text.Replace(",", ".");
            SetButton();
        }

        private void TextBox_Height_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Height.Text = TextBox_Height.Text.Replace(",", ".");
            SetButton();
        }

        private void TextBox_Depth_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Depth.Text = TextBox_Depth.Text.Replace(",", ".");
            SetButton();
        }

        /// <summary>
        /// Power also redraws the preview after its comma is replaced.
        /// </summary>
        private void TextBox_Power_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox_Power.Text = TextBox_Power.Text.Replace(",", ".");
            SetButton();
            RefreshBlock();
        }


        private void Comment_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var selText = Comment_TextBox.SelectedText;
            if (string.IsNullOrEmpty(selText))
                Comment_TextBox.SelectedText = string.Empty;
            SetButton();
            var tb = (TextBox)sender;
            // Colours the Border that holds the comment box: yellow for 101 to 199 characters, red
            // from 200, and cleared at 100 or fewer. The cast requires the box's parent to be a
            // Border.
            if (tb.Text.Length > 100 && tb.Text.Length < 200) ((Border)tb.Parent).Background = Brushes.Yellow;
            else if (tb.Text.Length >= 200) ((Border)tb.Parent).Background = Brushes.Red;
            else
                ((Border)tb.Parent).ClearValue(Border.BackgroundProperty);
        }

        /// <summary>
        /// Raised just before the window closes so a listener can reload its device list.
        /// </summary>
        public event EventHandler CreateDeviceRefeshListBox;

        private void deleteProfile_SubmitClicked(object sender, EventArgs e)
        {
            CreateDeviceRefeshListBox?.Invoke(this, new EventArgs());
            Close();
        }

        private void TextBox_ShortName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TextBox_ShortModel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TextBox_Sysname_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void Comment_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// True only when the text consists of digits and dots alone; the pattern matches any run
        /// of other characters. For example, "12.5" passes and "1,5" or "a" does not.
        /// </summary>
        private static bool IsDigitsAllowed(string text)
        {
            var regex = new System.Text.RegularExpressions.Regex("[^0-9.]+");
            return !regex.IsMatch(text);
        }

        private void TextBox_Width_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so the size and power boxes accept
            // digits and dots only.
            e.Handled = !IsDigitsAllowed(e.Text);
        }

        private void TextBox_Height_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsDigitsAllowed(e.Text);
        }

        private void TextBox_Depth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsDigitsAllowed(e.Text);
        }

        private void TextBox_Power_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsDigitsAllowed(e.Text);
        }

        private void TextBox_ShortModel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TextBox_Sysname_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In WPF a TextBox does not report a space through PreviewTextInput, so spaces are
            // blocked here at key-down instead.
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void TextBox_Width_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void TextBox_Height_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void TextBox_Depth_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void TextBox_Power_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }

        /// <summary>
        /// Any key pressed while comment text is selected first deletes the selection.
        /// </summary>
        private void Comment_TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(Comment_TextBox.SelectedText))
                Comment_TextBox.SelectedText = string.Empty;
        }

        /// <summary>
        /// Opens the soft options dialog modally for this device and keeps whether options exist
        /// after it closes.
        /// </summary>
        private void AddSoft_BTN_Click(object sender, RoutedEventArgs e)
        {
            var SoftOptions = new SoftOptions(Database_local, Table_local, getModel(), _addressOfBases);
            SoftOptions.ShowDialog();
            _optionsExists = SoftOptions.ReturnIfOptionsExist();
        }

        private void Inches_RBTN_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void Metric_RBTN_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves inch display as the setting for future windows. The current window keeps the
        /// values it was built with.
        /// </summary>
        private void Inches_RBTN_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.SystemSettings = "Inches";
            Settings.Default.Save();
            MessageBox.Show("Please close this window to apply the changes.", "Information",
                MessageBoxButton.OK);
        }

        private void Metric_RBTN_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.SystemSettings = "Metric";
            Settings.Default.Save();
            MessageBox.Show("Please close this window to apply the changes.", "Information",
                MessageBoxButton.OK);
        }

        private void AddHard_BTN_Click(object sender, RoutedEventArgs e)
        {
            var hardOptions = new ShowHardOptions(Database_local, getModel(), Table_local, _addressOfBases);
            hardOptions.ShowDialog();
        }

        /// <summary>
        /// Sets the height text from the chosen rack size. The number before "U" becomes 44 mm per
        /// unit in metric or 1.75 inches per unit otherwise. For example, "3U" gives 132 or 5.25,
        /// the values getHeight maps back. Parse failures or a missing selection are ignored.
        /// </summary>
        private void Height_ComboBox_SelectionChanged(object sender,System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (initial)
                return;

            try
            {
                if (Metric_RBTN.IsChecked == true)
                {
                    double valueU = Convert.ToDouble(Height_ComboBox.SelectedItem.ToString().Split(new string[] { "U" }, StringSplitOptions.None).ElementAt(0));
                    TextBox_Height.Text = (44 * valueU).ToString();
                }
                else
                {
                    double valueU = Convert.ToDouble(Height_ComboBox.SelectedItem.ToString().Split(new string[] { "U" }, StringSplitOptions.None).ElementAt(0));

                    TextBox_Height.Text = (valueU*1.75).ToString();
                }
                
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets the width text from the chosen inch size, the number before the quote mark. Metric
        /// rounds it times 25.4; for example, 19 gives 482.6, rounded to 483, and 8 gives 203. Inch
        /// mode shows the number itself. Failures are ignored.
        /// </summary>
        private void Width_ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (initial)
                return;

            try
            {
                if(Metric_RBTN.IsChecked == true)
                {
                    double valueU = Convert.ToDouble(Width_ComboBox.SelectedItem.ToString().Split(new string[] { @""""}, StringSplitOptions.None).ElementAt(0));
                    TextBox_Width.Text = Math.Round(inchValue * valueU).ToString();
                }
                else
                {
                    double valueU = Convert.ToDouble(Width_ComboBox.SelectedItem.ToString().Split(new string[] { @"""" }, StringSplitOptions.None).ElementAt(0));
                    TextBox_Width.Text = valueU.ToString();
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Fills the width picker with rack widths in inches; each entry's number before the quote
        /// mark is what the width handler parses.
        /// </summary>
        private void fillWidthComboBox(List<string> list)
        {
            list.Add("19\"");
            list.Add("10\"");
            list.Add("8\"");
            list.Add("6\"");
            list.Add("3\"");
        }
        /// <summary>
        /// Fills the height picker with 1U to 20U; the height handler parses the number before the
        /// "U".
        /// </summary>
        private void fillHeightComboBox(List<string> list)
        {
            list.Add("1U");
            list.Add("2U");
            list.Add("3U");
            list.Add("4U");
            list.Add("5U");
            list.Add("6U");
            list.Add("7U");
            list.Add("8U");
            list.Add("9U");
            list.Add("10U");
            list.Add("11U");
            list.Add("12U");
            list.Add("13U");
            list.Add("14U");
            list.Add("15U");
            list.Add("16U");
            list.Add("17U");
            list.Add("18U");
            list.Add("19U");
            list.Add("20U");
        }

        /// <summary>
        /// Adds one connector row to the input canvas; the output button does the same for the
        /// output canvas.
        /// </summary>
        private void AddInBTN_Click(object sender, RoutedEventArgs e)
        {
            CanvasMethods.AddUCtoCanvas(Canvas_IN);
        }

        private void AddOutBTN_Click(object sender, RoutedEventArgs e)
        {
            CanvasMethods.AddUCtoCanvas(Canvas_OUT);
        }

        public void NewSetTop(double i)
        {
        }

        /// <summary>
        /// Rebuilds the parameter list from Parameters.sqlite3 in the bases folder, one small
        /// control per parameter name showing this device's stored value or "0". Any failure is
        /// ignored, leaving the canvas empty or partly filled.
        /// </summary>
        private void ParametersLoad()
        {
            try
            {
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;
                // Creates the Devices table if it is missing, so the SELECT below has a table to
                // read on first use.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + @"\Parameters.sqlite3",
                    "CREATE TABLE IF NOT EXISTS Devices ( " +
                    "id INTEGER PRIMARY KEY AUTOINCREMENT, " +
                    "manufacturer STRING, " +
                    "model STRING, " +
                    "value STRING, " +
                    "parameter INTEGER, " +
                            "FOREIGN KEY(parameter) REFERENCES Parameters(id))");

                // Stored values for this manufacturer and model; FindValue picks from them by
                // parameter name.
                var devParams = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + @"\Parameters.sqlite3",
                    $"SELECT * FROM Devices WHERE manufacturer='{TextBox_ShortName.Text}' AND model='{TextBox_ShortModel.Text}'");

                // Every parameter name, from the "parameter" column of the Parameters table; one
                // row is drawn per name.
                var paramsColumn = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + @"\Parameters.sqlite3",
                    $"SELECT * FROM Parameters", "parameter");

                int i = 0;
                foreach (var item in paramsColumn)
                {
                    // Each row is 30 high, stacked at top i × 30 and 20 from the left.
                    MainCanvas.Height += 30;
                    ParameterValueSmall uc = new ParameterValueSmall(item, FindValue(item, devParams));
                    MainCanvas.Children.Add(uc);
                    Canvas.SetLeft(uc, 20);
                    Canvas.SetTop(uc, (i * 30));
                    i++;
                }
                // One extra row of height, and at least 420 in total. For example, 5 parameters
                // give 180, raised to 420, while 20 give 630.
                MainCanvas.Height += 30;
                if (MainCanvas.Height < 420)
                {
                    MainCanvas.Height = 420;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the value of the first stored row whose ParameterForeign equals the parameter
        /// name, or "0" when none matches or the list is empty.
        /// </summary>
        private string FindValue(string parameter, List<Parameter> parameters)
        {
            string val = "0";
            // Stays null, and the value "0", when the device has no stored value for the parameter.
            Parameter destParameter = null;
            if (parameters.Count > 0)
            {
                var list = parameters.Where(x => x.ParameterForeign == parameter).ToList();
                if (list.Count > 0)
                {
                    destParameter = list.First();
                }
            }

            if (destParameter != null)
            {
                val = destParameter.Value;
            }

            return val;
        }

        /// <summary>
        /// Writes every parameter row shown on the canvas to the Devices table of
        /// Parameters.sqlite3. Each row either updates this device's existing entry or adds a new
        /// one. It stops with a message if the file is missing.
        /// </summary>
        private void SaveParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < MainCanvas.Children.Count; i++)
                {
                    // Every child is a ParameterValueSmall because ParametersLoad adds nothing
                    // else to this canvas.
                    var paramUC = (ParameterValueSmall)MainCanvas.Children[i];
                    // Single quotes are doubled so the name and value can sit inside quoted SQL
                    // literals.
                    string Parameter = (paramUC.ParameterTextBlock.Text ?? "").Replace("'", "''");
                    string Value = (paramUC.ValueTextBox.Text ?? "").Replace("'", "''");

                    string _folderPath = _addressOfBases + @"\Parameters.sqlite3";
                    if (!File.Exists(_folderPath))
                    {
                        MessageBox.Show("There is no parameters database");
                        return;
                    }
                    // Looks up the parameter's id by name, then the id of this device's existing
                    // row for it.
                    string ParameterID = SoftDatabase.ReturnValue("Data Source=" + _folderPath,
                        $"SELECT ID FROM Parameters WHERE parameter='{Parameter}'");
                    string deviceParameterID = SoftDatabase.ReturnValue("Data Source=" + _folderPath,
                        $"SELECT ID FROM Devices WHERE manufacturer='{TextBox_ShortName.Text}' and model='{TextBox_ShortModel.Text}' and parameter={ParameterID}");
                    // An empty id means no row yet, so REPLACE inserts a new one with an
                    // autoincremented id. Otherwise, passing the old id makes REPLACE overwrite
                    // that row.
                    if (deviceParameterID == "")
                        SoftDatabase.RunQuery("Data Source=" + _folderPath,
                            $"REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('{TextBox_ShortName.Text}','{TextBox_ShortModel.Text}','{Value}','{ParameterID}' )");
                    else
                        SoftDatabase.RunQuery("Data Source=" + _folderPath,
                            $"REPLACE INTO Devices(id, manufacturer, model, value, parameter) VALUES ('{deviceParameterID}','{TextBox_ShortName.Text}','{TextBox_ShortModel.Text}','{Value}', '{ParameterID}')");
                }

                MessageBox.Show("Parameters saved");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong! \n" + ex.Message);
            }
        }

        /// <summary>
        /// Copies this manufacturer's database file into the shared library folder. When a copy
        /// already exists it is replaced, and every table's Manufacturer column in the new copy is
        /// set to the file name found in that folder.
        /// </summary>
        private void Button_Base_Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string basename = TextBox_ShortName.Text;
                string pathtocreate = @"C:\Users\Public\SharedLibrary\" + basename + ".xml";

                if (!File.Exists(pathtocreate))
                {
                    System.IO.File.Copy(_addressOfBases + "\\" + basename + ".xml", "C:\\Users\\Public\\SharedLibrary\\" + basename + ".xml");

                    MessageBox.Show("Synchronization of " + basename + " was successful");
                }
                else
                {
                    // The old copy is deleted first because File.Copy without overwrite fails when
                    // the target exists.
                    File.Delete(pathtocreate);
                    System.IO.File.Copy(_addressOfBases + "\\" + basename + ".xml", "C:\\Users\\Public\\SharedLibrary\\" + basename + ".xml");


                    string selectedFile = "";
                    // Finds the folder entry whose name matches the base name regardless of case;
                    // if several match, the last one listed wins.
                    string[] fileArray = Directory.GetFiles(@"C:\\Users\\Public\\SharedLibrary\\");
                    var list = new List<string>();
                    for (int i = 0; i < fileArray.Length; i++)
                        list.Add(Path.GetFileNameWithoutExtension(fileArray[i]));

                    foreach (var item in list)
                    {
                        if (basename.ToUpper() == item.ToUpper()) selectedFile = item;
                    }

                    // The copied file is opened as a SQLite version 3 database, using the file
                    // name as it appears in the folder.
                    using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + "C:\\Users\\Public\\SharedLibrary\\" + selectedFile + ".xml;Version=3"))
                    {
                        connection.Open();

                        using (SQLiteCommand fmd = connection.CreateCommand())
                        {

                            DataTable schemaTables = connection.GetSchema("Tables");
                            List<string> tableNames = new List<string>();
                            foreach (DataRow row in schemaTables.Rows)
                            {
                                // Column 2 of each schema row is the table name.
                                tableNames.Add(row[2].ToString());

                            }

                            // One parameter, added once, serves every UPDATE in the loop.
                            fmd.Parameters.AddWithValue("@manufacturer", selectedFile);
                            foreach (var item in tableNames)
                            {
                                if (item != "sqlite_sequence")
                                {
                                    // Every table except sqlite_sequence gets the name; single
                                    // quotes in a table name are doubled inside the quoted
                                    // identifier.
                                    fmd.CommandText = @"UPDATE '" + item.Replace("'", "''") + "' SET Manufacturer = @manufacturer";
                                    fmd.CommandType = CommandType.Text;
                                    fmd.ExecuteNonQuery();

                                }
                            }
                            tableNames.Clear();
                        }
                        connection.Close();
                    }
                    MessageBox.Show("Synchronization of " + basename + " was successful");
                }
            }
            catch (Exception ex)
            {
                // Any failure in copying, deleting or updating is shown as a message; a copy
                // already made stays in place.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
