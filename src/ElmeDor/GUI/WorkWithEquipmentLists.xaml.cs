/*
 * Runs a window for building an equipment list and a list of kits, each held in its own view model
 * bound to a grid, and for attaching per-device parameter values kept in a SQLite file named
 * Parameters.sqlite3 inside the databases folder. The constructor resolves that folder from the
 * application settings, seeding a local default or asking the user, and the database calls that
 * follow build their connection strings from the resulting _addressOfBases. Selecting a device
 * fills MainCanvas with one editable row per known parameter, and saving reads those rows back
 * into the Devices table. Export writes both lists to an .xlsx workbook, expanding each kit into
 * its devices and extra items with parameter columns, while import hands one workbook to both view
 * models.
 */
using ZenvaVan;
using ElmeDor.Analogs.GUI;
using ElmeDor.Additional;
using ElmeDor.Classes;
using ElmeDor.Kits.GUI;
using ElmeDor.Kits.VM;
using ElmeDor.UserControls;
using BorderStyleValues = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues;
using PatternValues = DocumentFormat.OpenXml.Spreadsheet.PatternValues;
using Microsoft.Win32;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.GUI
{
    public partial class WorkWithEquipmentLists : Window
    {
        #region Properties

        /// <summary>
        /// Equipment rows shown in EquipmentDataGrid; handlers change it by index, so grid
        /// positions and list positions must stay in step.
        /// </summary>
        private VM.EquipmentListVM elvm;
        /// <summary>
        /// Kit rows shown in KitsDataGrid, each a kit name paired with how many of that kit are
        /// needed.
        /// </summary>
        private NewKitsVM nkvm;
        /// <summary>
        /// Databases folder used to build every Parameters.sqlite3 path; the constructor overwrites
        /// this default once a folder is known.
        /// </summary>
        private string _addressOfBases = @"C:\Users\Public\SharedLibrary";

        #endregion


        #region Constructor

        /// <summary>
        /// Both view models are bound before the folder is resolved, so the grids work even when
        /// the constructor returns early.
        /// </summary>
        public WorkWithEquipmentLists()
        {
            InitializeComponent();
            elvm = new VM.EquipmentListVM();
            EquipmentDataGrid.DataContext = elvm;
            nkvm = new NewKitsVM();
            KitsDataGrid.DataContext = nkvm;

            string addressOfBases;
            // The marker value means no folder has been chosen yet, so a default folder under the
            // local application data directory is tried first.
            if (Properties.Settings.Default.PathToDatabases == @"C:\\")
            {
                string localAppDataAVCAD = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AVCAD");
                string pathToDatabases = Path.Combine(localAppDataAVCAD, "Databases");
                // Resource files are copied only when the folder is newly created and they are
                // found; where they are not, no folder is made, so a later start can still fill it.
                if (!Directory.Exists(pathToDatabases) && Directory.Exists(@"..\..\Database\Databases Resources"))
                {
                    // The folder was just created, so the copies below use overwrite false without
                    // meeting an existing file; the relative source paths resolve against the
                    // current working directory.
                    Directory.CreateDirectory(pathToDatabases);
                    File.Copy(@"..\..\Database\Databases Resources\AJA.xml", Path.Combine(pathToDatabases, "AJA.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Biamp.xml", Path.Combine(pathToDatabases, "Biamp.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\BlackmagicDesign.xml", Path.Combine(pathToDatabases, "BlackmagicDesign.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Bosch.xml", Path.Combine(pathToDatabases, "Bosch.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Crestron.xml", Path.Combine(pathToDatabases, "Crestron.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Extron.xml", Path.Combine(pathToDatabases, "Extron.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Gefen.xml", Path.Combine(pathToDatabases, "Gefen.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\GrassValley.xml", Path.Combine(pathToDatabases, "GrassValley.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Kramer.xml", Path.Combine(pathToDatabases, "Kramer.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Qlogic.xml", Path.Combine(pathToDatabases, "Qlogic.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\QSC.xml", Path.Combine(pathToDatabases, "QSC.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Samsung.xml", Path.Combine(pathToDatabases, "Samsung.xml"), false);
                    File.Copy(@"..\..\Database\Databases Resources\Sennheiser.xml", Path.Combine(pathToDatabases, "Sennheiser.xml"), false);
                }
                // Set whenever the folder exists, also when it was made before the setting was reset.
                if (Directory.Exists(pathToDatabases))
                {
                    Properties.Settings.Default.PathToDatabases = pathToDatabases;
                    Properties.Settings.Default.Save();
                }
            }
            // From here the setting holds either the default folder, an earlier choice, or the
            // unset marker when neither the resources nor the folder were found.
            addressOfBases = Properties.Settings.Default.PathToDatabases;
            // If the folder picker is cancelled, the constructor returns early, leaving
            // _addressOfBases at its default and the title unset. The unset marker is no folder.
            if (addressOfBases == "" || addressOfBases == @"C:\\" || !Directory.Exists(addressOfBases))
            {
                // Asking the user is the last way to get a folder, and the choice is saved so
                // later starts skip this dialog.
                WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser bfb = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
                if (bfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Properties.Settings.Default.PathToDatabases = bfb.SelectedPath;
                    Properties.Settings.Default.Save();
                    _addressOfBases = bfb.SelectedPath;
                    addressOfBases = bfb.SelectedPath;
                }
                else
                {
                    return;
                }
            }

            // Reached only with a usable folder, either from the settings or from the dialog
            // above.
            _addressOfBases = addressOfBases;
            // The window title shows the version, the active databases folder and the current
            // mode, so the user can see which folder is in use.
            MW.Title = StaticProperties.Version + addressOfBases + "                    Mode: Equipment Lists";
        }

        #endregion

        #region Event Handlers

        #region Kits Events

        /// <summary>
        /// A kit is added only when the selection dialog returns true; the kit and its quantity are
        /// both read from the closed dialog.
        /// </summary>
        private void AddKitBTN_Click(object sender, RoutedEventArgs e)
        {
            SelectKit sk = new SelectKit();
            if ((bool)sk.ShowDialog())
            {
                KitQuantity kq = new KitQuantity();
                kq.Kit = sk.ReturnKit();
                kq.Quantity = sk.ReturnQuantity();
                nkvm.AddItem(kq);
            }
        }

        /// <summary>
        /// The current row is passed to the dialog so it opens filled in, and its index is taken
        /// before the dialog so the edit lands in the same place.
        /// </summary>
        private void ChangeTheKit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                KitQuantity kitQ = KitsDataGrid.SelectedItem as KitQuantity;
                int indexOfDevice = KitsDataGrid.SelectedIndex;
                SelectKit sk = new SelectKit(kitQ);
                if ((bool)sk.ShowDialog())
                {
                    KitQuantity kq = new KitQuantity();
                    kq.Kit = sk.ReturnKit();
                    kq.Quantity = sk.ReturnQuantity();
                    // Deleting and then inserting at the same index replaces the row in place and
                    // keeps the order of the other kits.
                    nkvm.DeleteItem(indexOfDevice);
                    nkvm.InsertItem(kq, indexOfDevice);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void DeleteTheKit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                KitQuantity kitQ = KitsDataGrid.SelectedItem as KitQuantity;
                nkvm.RemoveItem(kitQ);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The chosen analog is read back from the application settings rather than from the
        /// dialog, and the old quantity is carried over to the new row.
        /// </summary>
        private void ChangeAnalog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.ExcelItem ei = (VM.ExcelItem)EquipmentDataGrid.SelectedItem;
                int indexOfDevice = EquipmentDataGrid.SelectedIndex;
                SelectAnalog sa = new SelectAnalog(ei);
                sa.ShowDialog();
                VM.ExcelItem analogEI = new VM.ExcelItem();
                analogEI.Manufacturer = Properties.Settings.Default.AnalogDeviceManufacturer;
                analogEI.Model = Properties.Settings.Default.AnalogDeviceModel;
                analogEI.Quantity = ei.Quantity;
                // An empty manufacturer or model means no analog was picked, so the list is left
                // unchanged.
                if (analogEI.Manufacturer != "" && analogEI.Model != "")
                {
                    elvm.DeleteEquipmentItem(indexOfDevice);
                    elvm.InsertEquipmentItem(analogEI, indexOfDevice);
                    // The settings are cleared after use so a later call does not pick up this
                    // choice again.
                    Properties.Settings.Default.AnalogDeviceManufacturer = "";
                    Properties.Settings.Default.AnalogDeviceModel = "";
                    Properties.Settings.Default.Save();
                }
            }
            catch (NullReferenceException)
            {
                System.Windows.MessageBox.Show("Please, select the device");
            }
        }

        /// <summary>
        /// The selected kit is handed to the KitItems dialog; a missing selection shows the
        /// exception text.
        /// </summary>
        private void ShowTheKit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                KitQuantity kitQ = KitsDataGrid.SelectedItem as KitQuantity;
                KitItems ki = new KitItems(kitQ);
                ki.ShowDialog();
            }
            catch (NullReferenceException ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Equipment Lists Events

        /// <summary>
        /// Each dialog that closes with show-again set and a true result adds its row and opens a
        /// new dialog prefilled with the same manufacturer and model, so several quantities of
        /// related devices can be entered in a row.
        /// </summary>
        private void AddDeviceBTN_Click(object sender, RoutedEventArgs e)
        {
            ChangeModel cm = new ChangeModel();
            cm.ShowDialog();
            VM.ExcelItem excelItem;
            while (cm.GetShowAgain() && (bool)cm.DialogResult)
            {
                excelItem = new VM.ExcelItem();
                excelItem.Manufacturer = cm.GetManufacturer();
                excelItem.Model = cm.GetModel();
                excelItem.Quantity = cm.GetQuantity();
                elvm.AddEquipmentItem(excelItem);
                cm = new ChangeModel(excelItem.Manufacturer, excelItem.Model);
                cm.ShowDialog();
            }
            // The last dialog, closed without show-again, is added here when manufacturer, model
            // and quantity are all filled. For example, three entries made with show-again and a
            // fourth without it add the first three in the loop and the fourth here.
            if (!cm.GetShowAgain())
            {
                VM.ExcelItem ei = new VM.ExcelItem();
                ei.Manufacturer = cm.GetManufacturer();
                ei.Model = cm.GetModel();
                ei.Quantity = cm.GetQuantity();
                if (ei.Manufacturer != "" && ei.Model != "" && ei.Quantity != "")
                {
                    elvm.AddEquipmentItem(ei);
                }
            }
        }

        /// <summary>
        /// The dialog opens with the row's current manufacturer, model and quantity, and the index
        /// is taken first so the changed row goes back to the same place.
        /// </summary>
        private void ChangeTheDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.ExcelItem ei = (VM.ExcelItem)EquipmentDataGrid.SelectedItem;
                int indexOfDevice = EquipmentDataGrid.SelectedIndex;
                ChangeModel cm = new ChangeModel(ei.Manufacturer, ei.Model, ei.Quantity);
                cm.ShowDialog();
                // Only a true result changes the list; the row is deleted and a new one is
                // inserted at the old index.
                if ((bool)cm.DialogResult)
                {
                    elvm.DeleteEquipmentItem(indexOfDevice);
                    VM.ExcelItem excelItem = new VM.ExcelItem();
                    excelItem.Manufacturer = cm.GetManufacturer();
                    excelItem.Model = cm.GetModel();
                    excelItem.Quantity = cm.GetQuantity();
                    elvm.InsertEquipmentItem(excelItem, indexOfDevice);
                }
            }
            catch (NullReferenceException)
            {
                System.Windows.MessageBox.Show("Please, select the device");
            }
        }

        /// <summary>
        /// A missing selection shows a message; any other exception is dropped without a message.
        /// </summary>
        private void DeleteTheDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                elvm.DeleteEquipmentItem(EquipmentDataGrid.SelectedIndex);
            }
            catch (NullReferenceException)
            {
                System.Windows.MessageBox.Show("Please, select the device(s)");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The dialog gets the databases folder together with the selected device's manufacturer
        /// and model.
        /// </summary>
        private void ShowParameters_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.ExcelItem ei = (VM.ExcelItem)EquipmentDataGrid.SelectedItem;
                ParameterValues pv = new ParameterValues(_addressOfBases, ei.Manufacturer, ei.Model);
                pv.ShowDialog();
            }
            catch (NullReferenceException)
            {
                System.Windows.MessageBox.Show("Please, select the device");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Column 1 to 3 hold manufacturer, model and quantity, and each parameter gets one further
        /// column. After the headers, cell is one past the last used column, so the style loops
        /// below run up to cell minus one.
        /// </summary>
        private void ExportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Excel file (*.xlsx)|*.xlsx";
            sfd.InitialDirectory = @"C:\";
            if ((bool)sfd.ShowDialog())
            {
                List<string> equipmentHeaders = new List<string>();
                equipmentHeaders.Add("Manufacturer");
                equipmentHeaders.Add("Model");
                equipmentHeaders.Add("Quantity");

                List<string> kitHeaders = new List<string>();
                kitHeaders.Add("Kit");
                kitHeaders.Add("Quantity");

                using (SLDocument sl = new SLDocument())
                {
                    sl.AddWorksheet("Equipment List");
                    // Next free header column; it keeps growing through the parameter headers and
                    // then serves as the row width for styling.
                    int cell = 1;
                    SLStyle headerStyle = sl.CreateStyle();
                    headerStyle.Fill.SetPattern(PatternValues.Solid, Color.SkyBlue, Color.DarkSalmon);
                    headerStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                    headerStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                    headerStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                    headerStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;

                    SLStyle kitNameStyle = sl.CreateStyle();
                    kitNameStyle.Fill.SetPattern(PatternValues.Solid, Color.LightYellow, Color.LightYellow);
                    kitNameStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                    kitNameStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                    kitNameStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                    kitNameStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;

                    // For example, with two parameters the fixed headers take columns 1 to 3, the
                    // parameters take 4 and 5, and cell ends at 6.
                    foreach (var item in equipmentHeaders)
                    {
                        sl.SetCellValue(1, cell, item);
                        sl.SetCellStyle(1, cell, headerStyle);
                        cell++;
                    }

                    // Without the database, or when reading it fails, the list stays empty and the
                    // sheet gets only the three fixed columns.
                    List<string> parameters = new List<string>();
                    if (File.Exists(_addressOfBases + "\\Parameters.sqlite3"))
                    {
                        try
                        {
                            parameters = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"SELECT * FROM Parameters", "parameter");
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Maps each parameter name to its column; names must be distinct, since Add
                    // throws on a repeated key.
                    Dictionary<string, int> parametersAddresses = new Dictionary<string, int>();
                    foreach (string header in parameters)
                    {
                        sl.SetCellValue(1, cell, header);
                        sl.SetCellStyle(1, cell, headerStyle);
                        parametersAddresses.Add(header, cell);
                        cell++;
                    }

                    // All Devices rows are loaded once and searched for each exported row instead
                    // of being queried per device.
                    List<Parameter> parameterSearch = new List<Parameter>();
                    if (File.Exists(_addressOfBases + "\\Parameters.sqlite3"))
                    {
                        try
                        {
                            parameterSearch = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"SELECT * FROM Devices");
                        }
                        catch (Exception)
                        {
                        }
                    }

                    int row = 2;
                    SLStyle dataStyle = sl.CreateStyle();
                    dataStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
                    dataStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
                    dataStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
                    dataStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
                    // Plain equipment rows start at row 2, under the header row.
                    foreach (VM.ExcelItem eI in elvm.ExcelItems)
                    {
                        sl.SetCellValue(row, 1, eI.Manufacturer);
                        sl.SetCellValue(row, 2, eI.Model);
                        sl.SetCellValue(row, 3, eI.Quantity);
                        // Every Devices row matching this manufacturer and model is written into
                        // its parameter's column, unscaled by quantity.
                        foreach (Parameter par in parameterSearch)
                        {
                            if (par.Manufacturer == eI.Manufacturer && par.Model == eI.Model)
                            {
                                // A Devices row whose parameter is not in the Parameters header
                                // list has no column, so its value is left out.
                                if (parametersAddresses.TryGetValue(par.ParameterForeign, out int column))
                                    sl.SetCellValue(row, column, par.Value);
                            }
                        }
                        for (int j = 0; j < cell; j++)
                        {
                            sl.SetCellStyle(row, j, dataStyle);
                        }
                        row++;
                    }
                    // The kit tables are created when missing so the kit queries below find them
                    // even in a database that never held kits.
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), manufacturer VARCHAR(250), model VARCHAR(250), quantity VARCHAR(250))");
                    SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"CREATE TABLE IF NOT EXISTS KitsAdditional ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), description VARCHAR(250), quantity VARCHAR(250))");
                    // Kit blocks follow the plain rows on the same sheet: a highlighted name row,
                    // then one row per kit device, then one per additional item.
                    foreach (KitQuantity kq in nkvm.Kits)
                    {
                        try
                        {

                            // Kits are matched by title and version joined with one space, so
                            // kq.Kit must hold that exact joined text. If the lookup finds
                            // nothing, the kit's device and additional rows come back empty or
                            // throw, and any exception ends only this kit, with a message.
                            string kitId = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT id FROM Kits WHERE(kit_title || "" "" || kit_version)= '{0}'", EscapeSqlValue(kq.Kit)));
                            sl.SetCellValue(row, 1, kq.Kit);
                            for (int j = 0; j < cell; j++)
                            {
                                sl.SetCellStyle(row, j, kitNameStyle);
                            }
                            row++;
                            List<KitDevice> kitDevices = SoftDatabase.ReturnKitsDevices("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT * FROM KitsDevices WHERE kit_id='{0}'", EscapeSqlValue(kitId)));
                            foreach (KitDevice kd in kitDevices)
                            {
                                sl.SetCellValue(row, 1, kd.Manufacturer);
                                sl.SetCellValue(row, 2, kd.Model);
                                // Kit rows show the per-kit quantity times the number of kits,
                                // e.g. 3 per kit × 2 kits gives 6. A quantity that is not an
                                // integer throws, and the rest of this kit is dropped with a message.
                                sl.SetCellValue(row, 3, (Convert.ToInt32(kd.Quantity) * Convert.ToInt32(kq.Quantity)).ToString());
                                foreach (Parameter par in parameterSearch)
                                {
                                    // Parameter values for kit devices are matched the same way as
                                    // for plain rows and written without scaling.
                                    if (par.Manufacturer == kd.Manufacturer && par.Model == kd.Model && parametersAddresses.TryGetValue(par.ParameterForeign, out int column))
                                    {
                                        sl.SetCellValue(row, column, par.Value);
                                    }
                                }
                                for (int j = 0; j < cell; j++)
                                {
                                    sl.SetCellStyle(row, j, dataStyle);
                                }
                                row++;
                            }
                            // Additional items put their description in column 1 and a scaled
                            // quantity in column 3, and get no parameter values.
                            List<KitAdditional> kitAdditional = SoftDatabase.ReturnKitsAdditional("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT * FROM KitsAdditional WHERE kit_id='{0}'", EscapeSqlValue(kitId)));
                            foreach (KitAdditional ka in kitAdditional)
                            {
                                sl.SetCellValue(row, 1, ka.Description);
                                // Scaled as for devices, for example 4 per kit with 3 kits gives
                                // 12.
                                sl.SetCellValue(row, 3, (Convert.ToInt32(ka.Quantity) * Convert.ToInt32(kq.Quantity)).ToString());
                                for (int j = 0; j < cell; j++)
                                {
                                    sl.SetCellStyle(row, j, dataStyle);
                                }
                                row++;
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(kq.Kit + ": " + ex.Message);
                        }
                    }
                    // Widths are fitted across columns 1 to cell, which covers every header
                    // column.
                    sl.AutoFitColumn(1, cell);

                    // The second sheet repeats each kit name with its count, using the same header
                    // and data styles.
                    sl.AddWorksheet("Kits");
                    sl.SelectWorksheet("Kits");

                    // Counters restart for the new sheet: headers in row 1 from column 1, data
                    // from row 2.
                    cell = 1;
                    row = 2;

                    foreach (var item in kitHeaders)
                    {
                        sl.SetCellValue(1, cell, item);
                        sl.SetCellStyle(1, cell, headerStyle);
                        cell++;
                    }

                    foreach (KitQuantity kq in nkvm.Kits)
                    {
                        sl.SetCellValue(row, 1, kq.Kit);
                        sl.SetCellValue(row, 2, kq.Quantity);
                        for (int j = 0; j < cell; j++)
                        {
                            sl.SetCellStyle(row, j, dataStyle);
                        }
                        row++;
                    }

                    sl.AutoFitColumn(1, cell);

                    // Equipment List is selected again so it is the active sheet in the saved file
                    // and is not the sheet being deleted.
                    sl.SelectWorksheet("Equipment List");
                    try
                    {
                        // The default sheet the document starts with is removed; if that fails the
                        // workbook still keeps the two named sheets.
                        sl.DeleteWorksheet("Sheet1");
                    }
                    catch (Exception) { }
                    try
                    {
                        sl.SaveAs(sfd.FileName);
                        // The note matches the code: quantities are multiplied for kit rows, but
                        // parameter values are copied as stored.
                        System.Windows.Forms.MessageBox.Show("File successfully saved!\nIMPORTANT NOTE: All exported parameters are shown for quantity 1 only!");
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// Both view models get the same workbook path and each reads its own items from it.
        /// </summary>
        private void ImportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = ".xlsx";
            ofd.Filter = "Excel documents (.xlsx)|*.xlsx";
            Nullable<bool> result = ofd.ShowDialog();
            if (result == true)
            {
                elvm.ImportItemsFromExcel(ofd.FileName);
                nkvm.ImportItemsFromExcel(ofd.FileName);
            }

        }

        /// <summary>
        /// Each row on MainCanvas is saved straight away, so when a later row fails, the earlier
        /// ones stay saved and the error is shown.
        /// </summary>
        private void SaveParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.ExcelItem ei = (VM.ExcelItem)EquipmentDataGrid.SelectedItem;
                for (int i = 0; i < MainCanvas.Children.Count; i++)
                {
                    // The cast expects every canvas child to be a parameter row; any other child
                    // throws and ends the save with the message below.
                    ParameterValueSmall pvs = (ParameterValueSmall)MainCanvas.Children[i];
                    string parameter = pvs.ParameterTextBlock.Text;
                    string value = pvs.ValueTextBox.Text;
                    // With no rows on the canvas this check never runs and the success message is
                    // still shown.
                    if (!File.Exists(_addressOfBases + "\\Parameters.sqlite3"))
                    {
                        System.Windows.MessageBox.Show("There is no parameters database");
                        return;
                    }
                    else
                    {
                        // The parameter name is turned into its Parameters id, which is what
                        // Devices rows store.
                        string parameterId = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT ID FROM Parameters WHERE parameter='{0}'", EscapeSqlValue(parameter)));
                        string deviceId = SoftDatabase.ReturnValue("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT ID FROM Devices WHERE manufacturer='{0}' and model='{1}' and parameter={2}", EscapeSqlValue(ei.Manufacturer), EscapeSqlValue(ei.Model), parameterId));
                        // An empty id means this device has no row for the parameter yet, so a new
                        // row is added with an autoincremented id; otherwise the row is written
                        // again under its existing id, which replaces the old value.
                        if (deviceId == "")
                        {
                            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}' )", EscapeSqlValue(ei.Manufacturer), EscapeSqlValue(ei.Model), EscapeSqlValue(value), EscapeSqlValue(parameterId)));
                        }
                        else
                        {
                            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"REPLACE INTO Devices(id, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}')", EscapeSqlValue(deviceId), EscapeSqlValue(ei.Manufacturer), EscapeSqlValue(ei.Model), EscapeSqlValue(value), EscapeSqlValue(parameterId)));
                        }
                    }
                }
                System.Windows.MessageBox.Show("Parameters saved");

            }
            catch (Exception except)
            {
                System.Windows.MessageBox.Show("Something went wrong! \n" + except.Message);
            }
        }

        /// <summary>
        /// Rebuilds the parameter panel for the newly selected device; with no selection the null
        /// row throws, the catch returns, and the panel stays cleared.
        /// </summary>
        private void EquipmentDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;
                VM.ExcelItem ei = (VM.ExcelItem)EquipmentDataGrid.SelectedItem;
                ManufacturerLabel.Content = ei.Manufacturer + " " + ei.Model;
                // Devices is created when missing so the lookup below does not fail on a new
                // database.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
                List<Parameter> parameters = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT * FROM Devices WHERE manufacturer='{0}' AND model='{1}'", EscapeSqlValue(ei.Manufacturer), EscapeSqlValue(ei.Model)));
                // One row is drawn for each parameter in the Parameters table, whether or not this
                // device has a value for it.
                List<string> parameterList = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                int i = 0;
                foreach (string parameter in parameterList)
                {
                    // Rows are 30 units apart. For example, 5 parameters give 150, plus 30 is 180,
                    // raised below to the 420 minimum; 20 parameters give 630.
                    MainCanvas.Height += 30;
                    ParameterValueSmall pvc = new ParameterValueSmall(parameter, FindValue(parameter, parameters));
                    MainCanvas.Children.Add(pvc);
                    Canvas.SetLeft(pvc, 20);
                    Canvas.SetTop(pvc, i * 30);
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
                return;
            }
        }

        /// <summary>
        /// Returns the stored value for the parameter, or "0" when the device has no row for it.
        /// </summary>
        private string FindValue(string parameter, List<Parameter> parameters)
        {
            // Starts at "0", which is what the panel shows when no stored value matches.
            string outcome = "0";
            Parameter result = null;
            if (parameters.Count > 0)
            {
                // Matching compares ParameterForeign with the parameter's text; when several rows
                // match, the first in list order wins.
                List<Parameter> resultList = (from x in parameters
                                              where x.ParameterForeign == parameter
                                              select x).ToList();
                if (resultList.Count > 0)
                {
                    result = parameters.Where(x => x.ParameterForeign == parameter).First();
                }
            }
            if (result != null)
            {
                outcome = result.Value;
            }
            return outcome;
        }

        /// <summary>
        /// The database file and Parameters table are created when missing, so the parameter list
        /// dialog always has something to open.
        /// </summary>
        private void ShowParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(_addressOfBases + "\\Parameters.sqlite3"))
            {
                SQLiteConnection.CreateFile(_addressOfBases + "\\Parameters.sqlite3");
            }
            SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");
            ParametersList pl = new ParametersList(_addressOfBases, "Parameters.sqlite3");
            // After the dialog closes, the panel is rebuilt as on a selection change so added or
            // removed parameters show at once.
            pl.ShowDialog();
            try
            {
                // The old rows are cleared first, so the rows added below replace them.
                MainCanvas.Children.Clear();
                // The same height rule applies: 30 per parameter plus 30, at least 420.
                MainCanvas.Height = 0;
                VM.ExcelItem ei = (VM.ExcelItem)EquipmentDataGrid.SelectedItem;
                ManufacturerLabel.Content = ei.Manufacturer + " " + ei.Model;
                // If no device is selected, the null row throws here and the catch leaves the
                // panel empty.
                SoftDatabase.RunQuery("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", @"CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
                List<Parameter> parameters = SoftDatabase.ReturnParameters("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", string.Format(@"SELECT * FROM Devices WHERE manufacturer='{0}' AND model='{1}'", EscapeSqlValue(ei.Manufacturer), EscapeSqlValue(ei.Model)));
                List<string> parameterList = SoftDatabase.ReturnList("Data Source=" + _addressOfBases + "\\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                int i = 0;
                foreach (string parameter in parameterList)
                {
                    MainCanvas.Height += 30;
                    ParameterValueSmall pvc = new ParameterValueSmall(parameter, FindValue(parameter, parameters));
                    MainCanvas.Children.Add(pvc);
                    Canvas.SetLeft(pvc, 20);
                    Canvas.SetTop(pvc, i * 30);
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
                return;
            }
        }

        /// <summary>
        /// This window is closed before the user selection dialog opens, so only that dialog
        /// remains once the change is confirmed.
        /// </summary>
        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to change mode of the AVCAD Database Manager?", "Information", System.Windows.MessageBoxButton.YesNo);
            if (result == System.Windows.MessageBoxResult.Yes)
            {
                SelectUser su = new SelectUser();
                this.Close();
                su.ShowDialog();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// The kits editor opens modally; the kit list in this window is not reloaded afterwards.
        /// </summary>
        private void KitsBTN_Click(object sender, RoutedEventArgs e)
        {
            ElmeDor.Kits.GUI.Kits kits = new ElmeDor.Kits.GUI.Kits();
            kits.ShowDialog();
        }

        private void KitsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void ParametersImportBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This always copies to the fixed shared path, ignoring _addressOfBases as the
                // target. An existing copy is overwritten, so it stays as it was when the copy
                // fails, and the error is shown.
                if (!File.Exists(@"C:\Users\Public\SharedLibrary\Parameters.sqlite3"))
                {
                    // The source is the current databases folder, and this copy is made only when
                    // the target file is not there yet.
                    File.Copy(_addressOfBases + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3");
                    MessageBox.Show("The parameter synchronization has been successfully completed");
                }
                else
                {
                    File.Copy(_addressOfBases + @"\Parameters.sqlite3", @"C:\Users\Public\SharedLibrary\Parameters.sqlite3", true);
                    MessageBox.Show("The parameter synchronization has been successfully completed");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            
        }

        /// <summary>
        /// Doubles each single quote so a value fits inside a quoted SQL literal, for example it's
        /// becomes it''s. A null stays null, which string.Format writes as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
    }

}
