/*
 * Moves the parameter data of Parameters.sqlite3 to and from an .xlsx workbook. Export writes the
 * Parameters names as header columns and the Devices values under them; import replaces both
 * tables from the sheet in one transaction. Each dialog overload only picks the file and reports
 * success or the error message in a message box. The path overloads do the work and throw on
 * failure.
 */
using ElmeDor;
using Microsoft.Win32;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;

namespace ZenvaVan
{
    /// <summary>
    /// The parameter table of Parameters.sqlite3 as a workbook: the columns Manufacturer, Model, then one a
    /// parameter name; one row a manufacturer and model with values.
    /// </summary>
    public static class ParametersMethod
    {
        public static void ExportParameters(string addressOfBases)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Excel file (*.xlsx)|*.xlsx";
            if (sfd.ShowDialog() == true)
            {
                try
                {
                    // Errors from the export are shown to the user, not passed on.
                    ExportParameters(addressOfBases, sfd.FileName);
                    MessageBox.Show("File successfully saved to " + sfd.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public static void ExportParameters(string addressOfBases, string filePath)
        {
            string connection = "Data Source=" + addressOfBases + "\\Parameters.sqlite3";
            // The name at index i of this list owns column i+3, after Manufacturer and Model.
            List<string> parameters = SoftDatabase.ReturnList(connection, "SELECT * FROM Parameters", "parameter");
            List<Parameter> values = SoftDatabase.ReturnParameters(connection, "SELECT * FROM Devices");
            using (SLDocument sl = new SLDocument())
            {
                sl.SetCellValue(1, 1, "Manufacturer");
                sl.SetCellValue(1, 2, "Model");
                for (int i = 0; i < parameters.Count; i++)
                {
                    sl.SetCellValue(1, i + 3, parameters[i]);
                }
                int row = 2;
                // Writes one sheet row per distinct manufacturer and model, starting at row 2. For
                // example, Devices rows (Sony, X, Power 10) and (Sony, X, Weight 2) fill a single
                // row.
                foreach (var device in values.GroupBy(x => new { x.Manufacturer, x.Model }))
                {
                    sl.SetCellValue(row, 1, device.Key.Manufacturer);
                    sl.SetCellValue(row, 2, device.Key.Model);
                    foreach (Parameter value in device)
                    {
                        // A value is placed by the index of the name equal to its
                        // ParameterForeign. A value matching no name is not written, and with
                        // duplicate names the first column wins.
                        int index = parameters.IndexOf(value.ParameterForeign);
                        if (index >= 0)
                        {
                            sl.SetCellValue(row, index + 3, value.Value);
                        }
                    }
                    row++;
                }
                // Fits every used column: the two key columns plus one per parameter.
                sl.AutoFitColumn(1, parameters.Count + 2);
                sl.SaveAs(filePath);
            }
        }
    }

    public static class ParametersExcel
    {
        public static void ImportExcelWithParameters(string addressOfBases)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Excel documents (.xlsx)|*.xlsx";
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    ImportExcelWithParameters(addressOfBases, ofd.FileName);
                    MessageBox.Show("Parameters imported from " + ofd.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Replaces the parameter names and values of Parameters.sqlite3 with those of the workbook's first sheet.
        /// A column with an empty name is skipped.
        /// </summary>
        public static void ImportExcelWithParameters(string addressOfBases, string filePath)
        {
            SLDocument sl = new SLDocument(filePath);
            // The sheet's used range gives the last row and column to read.
            SLWorksheetStatistics statistics = sl.GetWorksheetStatistics();
            int endRow = statistics.EndRowIndex;
            List<int> columns = new List<int>();
            // Row 1 holds the names from column 3 on. For example, C "Power", D empty, E "Weight"
            // gives columns [3, 5], and later rows are read only in those columns.
            for (int column = 3; column <= statistics.EndColumnIndex; column++)
            {
                if (sl.GetCellValueAsString(1, column) != "")
                {
                    columns.Add(column);
                }
            }
            // Both tables are created if missing, so the delete and inserts below also work on a
            // new file.
            string connection = "Data Source=" + addressOfBases + "\\Parameters.sqlite3";
            SoftDatabase.RunQuery(connection, "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");
            SoftDatabase.RunQuery(connection, "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteTransaction transaction = con.BeginTransaction())
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // Both tables are emptied inside the transaction. If anything later throws,
                    // Commit is never reached, the disposed transaction rolls back and the old
                    // data stays.
                    cmd.CommandText = "DELETE FROM Devices; DELETE FROM Parameters;";
                    cmd.ExecuteNonQuery();
                    List<long> ids = new List<long>();
                    // last_insert_rowid() returns each new id, which SQLite gives as a long;
                    // ids[i] is the id for columns[i].
                    cmd.CommandText = "INSERT INTO Parameters (parameter) VALUES (@parameter); SELECT last_insert_rowid();";
                    foreach (int column in columns)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@parameter", sl.GetCellValueAsString(1, column));
                        ids.Add((long)cmd.ExecuteScalar());
                    }
                    cmd.CommandText = "INSERT INTO Devices (manufacturer, model, value, parameter) VALUES (@manufacturer, @model, @value, @parameter)";
                    // Each non-empty cell becomes one Devices row, with the manufacturer and model
                    // from columns 1 and 2 of its row. For example, row 2 with C=10 and E empty
                    // adds one row: value 10 under ids[0].
                    for (int row = 2; row <= endRow; row++)
                    {
                        for (int i = 0; i < columns.Count; i++)
                        {
                            string value = sl.GetCellValueAsString(row, columns[i]);
                            if (value == "")
                            {
                                continue;
                            }
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@manufacturer", sl.GetCellValueAsString(row, 1));
                            cmd.Parameters.AddWithValue("@model", sl.GetCellValueAsString(row, 2));
                            cmd.Parameters.AddWithValue("@value", value);
                            cmd.Parameters.AddWithValue("@parameter", ids[i]);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
        }
    }
}
