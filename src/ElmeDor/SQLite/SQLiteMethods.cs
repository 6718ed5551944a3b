/*
 * Wraps System.Data.SQLite calls that read and write device rows and their hard and soft options,
 * mapping rows to Device, HardOption and SoftOption objects. Every method opens its own
 * connection, runs its statement and closes it again, so no state is kept between calls and they
 * can be called in any order. Callers name the database in one of three ways: a full connection
 * string, a folder plus a database name that becomes a path to a ".xml" file, or a file path.
 * Values move as text throughout, except that GetDouble turns stored power text into a number.
 */
using ElmeDor.Additional;
using ElmeDor.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace ElmeDor.SQLite
{
    public static class SQLiteMethods
    {
        /// <summary>
        /// Runs command as one statement without parameters and discards the count of changed rows.
        /// connection is the whole connection string, not a folder or file name. An SQL error
        /// escapes as an exception once the using blocks have disposed the command and connection.
        /// </summary>
        public static void RunQuery(string connection, string command)
        {
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }
        }

        /// <summary>
        ///Returns Additional.Device that is entered
        /// </summary>
        public static Additional.Device GetDeviceInfo(string database, string table, string manufacturer, string model, string connection)
        {
            // Rows are matched on Model with both sides upper-cased, so "x1" finds a row stored as
            // "X1". The returned manufacturer and model, however, come from the Manuf and Mod
            // columns.
            Additional.Device result = new Additional.Device();
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // The fourteen columns are read one by one, so a stored '?' or a NULL column
                    // (read as an empty string) leaves the other fields in place.
                    string command = "SELECT Manuf, Mod, Sysname, INs, OUTs, Power, Options, Type, Options_Hard, User, Comment, Width, Height, Depth " +
                        "FROM '" + table + "' " +
                        "WHERE upper(Model) = @Model";
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Model", model.ToUpper());
                    // Only the first matching row is read, so when several rows match, only one
                    // device is read. With no match the reader has no row and reading it throws.
                    string[] values;
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        // Convert.ToString with the invariant culture writes numeric cells with a
                        // point as the decimal mark: a stored 2.5 becomes "2.5", which GetDouble
                        // then parses back.
                        values = Enumerable.Range(0, 14).Select(i => Convert.ToString(reader[i], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    }
                    cmd.ExecuteNonQuery();

                    // values keeps the order of the SELECT list, so index 7 is Type and index 8 is
                    // Options_Hard. Reordering that column list means moving these indices as
                    // well.
                    result.Manufacturer = values[0];
                    result.Model = values[1];
                    result.Sysname = values[2];
                    result.INs = values[3];
                    result.OUTs = values[4];
                    // Power is the only field that is converted. "2,5" becomes "2.5" and so 2.5,
                    // while empty or unparsable text becomes 0.
                    result.Power = GetDouble(values[5], 0);
                    result.SoftOptions = values[6];
                    result.BlockForm = values[7];
                    result.HardOptions = values[8];
                    // FullName is built from the arguments as passed, while BlockName uses the
                    // stored Manuf and Mod. For example, the arguments "Abc" and "x1" against a
                    // row with Manuf "Abc" and Mod "X1" give FullName "Abcx1_1" and BlockName
                    // "AbcX1_1".
                    result.FullName = manufacturer + model + "_1";
                    result.BlockName = result.Manufacturer + result.Model + "_1";
                    result.User = values[9];
                    result.Comment = values[10];
                    result.Width = values[11];
                    result.Height = values[12];
                    result.Depth = values[13];
                }
                con.Close();
            }
            return result;
        }

        /// <summary>
        /// Looks up Options_Hard by OptName, comparing upper-cased text on both sides, with the
        /// model argument used as the option name. Every matching row overwrites the same object,
        /// so when several rows match, the last one read wins. With no match, a HardOption with
        /// unset fields is returned rather than null.
        /// </summary>
        public static Additional.HardOption GetHardOption(string connection, string manufacturer, string model)
        {
            Additional.HardOption result = new HardOption();
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "select * from Options_Hard WHERE upper(OptName) = @OptName";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@OptName", model.ToUpper());
                    using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        // A NULL column gives an empty string through DBNull's ToString. A column
                        // name missing from Options_Hard makes the indexer throw.
                        result.Manufacturer = reader["Manufacturer"].ToString();
                        result.Model = reader["Model"].ToString();
                        result.INs = reader["INs"].ToString();
                        result.OUTs = reader["OUTs"].ToString();
                        result.Comment = reader["Comment"].ToString();
                        result.Power = reader["Power"].ToString();
                        result.OptName = reader["OptName"].ToString();
                    }
                }
                con.Close();
            }

            return result;
        }

        /// <summary>
        /// Turns decimal commas into points, then parses with a point as the separator whatever the
        /// machine culture. "3,75" gives 3.75, while "1,234.5" becomes "1.234.5", which has two
        /// points and fails, so defaultValue is returned. value must not be null, since Replace is
        /// called on it.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {   
            value = value.Replace(",", ".");
            double result;
            // Text that does not parse gives defaultValue.
            if (!double.TryParse(value, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." }, out result))
                return defaultValue;
            return result;
        }

        /// <summary>
        /// Opens the SQLite file at addressOfBases\database.xml: with "Bases" and "Audio" the data
        /// source is "Bases\Audio.xml". Deletes every row whose Model equals model under SQLite's
        /// default case-sensitive comparison. With no match, nothing is deleted and no error is
        /// raised.
        /// </summary>
        public static void RemoveDeviceFromTable(string addressOfBases, string database, string table, string model)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + addressOfBases + @"\" + database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // The table name is placed in the text inside single quotes, which SQLite
                    // reads as a table name in this position. Only the model value goes through a
                    // parameter.
                    cmd.CommandText = string.Format("DELETE FROM '{0}' WHERE Model=@Model", table);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Model", model);
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }
        }

        //залить весь девайс, только без новых полей :(
        public static void InsertDeviceToTable(string addressOfBases, string database, string table, Additional.Device dv)
        {
            // Writes dv.Manufacturer into both Manufacturer and Manuf, and dv.Model into both
            // Model and Mod. The row can then be found by Model in CheckIfDeviceExistsInTable and
            // RemoveDeviceFromTable, and read back by GetDeviceInfo, which returns Manuf and Mod.
            // Type and User, which GetDeviceInfo reads, are not written by this statement.
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + addressOfBases + @"\" + database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO '" + table + "' (Manufacturer, Model, Comment, Manuf, Mod, Sysname, INs, OUTs, Width, Height, Depth, Power, Options, Options_Hard) " +
                    "VALUES " +
                    "(@Manufacturer, @Model, @Comment, @Manuf, @Mod, @Sysname, @INs, @OUTs, @Width, @Height, @Depth, @Power, @Options, @Options_Hard)", con))
                {
                    cmd.Parameters.AddWithValue("@Manufacturer", dv.Manufacturer);
                    cmd.Parameters.AddWithValue("@Model", dv.Model);
                    cmd.Parameters.AddWithValue("@Comment", dv.Comment);
                    cmd.Parameters.AddWithValue("@Manuf", dv.Manufacturer);
                    cmd.Parameters.AddWithValue("@Mod", dv.Model);
                    cmd.Parameters.AddWithValue("@Sysname", dv.Sysname);
                    cmd.Parameters.AddWithValue("@INs", dv.INs);
                    cmd.Parameters.AddWithValue("@OUTs", dv.OUTs);
                    cmd.Parameters.AddWithValue("@Width", dv.Width);
                    cmd.Parameters.AddWithValue("@Height", dv.Height);
                    cmd.Parameters.AddWithValue("@Depth", dv.Depth);                        
                    // Power is bound with whatever type dv.Power holds. GetDeviceInfo reads it
                    // back as text and turns it into a number through GetDouble.
                    cmd.Parameters.AddWithValue("@Power", dv.Power);
                    // Null option strings are stored as "No" instead of NULL.
                    cmd.Parameters.AddWithValue("@Options", dv.SoftOptions ?? "No");
                    cmd.Parameters.AddWithValue("@Options_Hard", dv.HardOptions ?? "No");                 
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }
        }

        /// <summary>
        /// This overload writes options and optionsHard into Options and Options_Hard in place of
        /// the device's own flags.
        /// </summary>
        public static void InsertDeviceToTable(string addressOfBases, string database, string table, Additional.Device dv, string options, string optionsHard)
        {
            // Runs the same fourteen-column insert as the other overload, with the same path rule.
            // options and optionsHard are bound exactly as given, so a null here is not replaced
            // by "No".
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + addressOfBases + @"\" + database + ".xml;Version=3")) //Очень странный способ обращения к базе
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {

                    cmd.CommandText = string.Format("INSERT INTO '{0}' (Manufacturer,Model,Comment,Manuf,Mod,Sysname,INs,OUTs,Width,Height,Depth,Power,Options,Options_Hard) VALUES (@Manufacturer,@Model,@Comment,@Manuf,@Mod,@Sysname,@INs,@OUTs,@Width,@Height,@Depth,@Power,@Options,@Options_Hard)", table);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Manufacturer", dv.Manufacturer);
                    cmd.Parameters.AddWithValue("@Model", dv.Model);
                    cmd.Parameters.AddWithValue("@Comment", dv.Comment);
                    cmd.Parameters.AddWithValue("@Manuf", dv.Manufacturer);
                    cmd.Parameters.AddWithValue("@Mod", dv.Model);
                    cmd.Parameters.AddWithValue("@Sysname", dv.Sysname);
                    cmd.Parameters.AddWithValue("@INs", dv.INs);
                    cmd.Parameters.AddWithValue("@OUTs", dv.OUTs);
                    cmd.Parameters.AddWithValue("@Width", dv.Width);
                    cmd.Parameters.AddWithValue("@Height", dv.Height);
                    cmd.Parameters.AddWithValue("@Depth", dv.Depth);
                    cmd.Parameters.AddWithValue("@Power", dv.Power);
                    cmd.Parameters.AddWithValue("@Options", options);
                    cmd.Parameters.AddWithValue("@Options_Hard", optionsHard);
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }

        }

        /// <summary>
        /// Runs any query the caller supplies against addressOfBases\database.xml and collects the
        /// column whatToParse from each row, in reader order. Convert.ToString turns NULL cells
        /// into empty strings, so the list holds one entry per row. A query with no rows gives an
        /// empty list, and a whatToParse missing from the result makes the reader throw.
        /// </summary>
        public static List<string> ReturnList(string addressOfBases, string database, string command, string whatToParse)
        {
            List<string> result = new List<string>();

            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + addressOfBases + @"\" + database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    var sqlReader = cmd.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        result.Add(Convert.ToString(sqlReader[whatToParse]));
                    }
                    con.Close();
                }

                return result;
            }
        }

        /// <summary>
        /// Works like the other ReturnList overloads, but addressOfFile is the full path of the
        /// database file and is used as the data source with nothing appended.
        /// </summary>
        public static List<string> ReturnList(string addressOfFile, string command, string whatToParse, bool Check)
        {
            List<string> result = new List<string>();

            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + addressOfFile + ";Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    var sqlReader = cmd.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        result.Add(Convert.ToString(sqlReader[whatToParse]));
                    }
                    con.Close();
                }

                return result;
            }
        }

        /// <summary>
        /// Counts rows whose Model equals Device ignoring ASCII case, and returns true for any
        /// count above zero. With rows "X1" and "x1", Device "x1" counts 2 and gives true, whereas
        /// RemoveDeviceFromTable, comparing case-sensitively, would delete only the "x1" row.
        /// </summary>
        public static bool CheckIfDeviceExistsInTable(string addressOfBases, string database, string table, string Device)
        {
            int result;
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + addressOfBases + @"\" + database + ".xml;Version=3"))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = String.Format("SELECT count(*) FROM '{0}' WHERE Model = @Model COLLATE NOCASE", table);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Model", Device);
                    // SQLite returns count(*) as a 64-bit integer, which Convert.ToInt32 narrows
                    // before the comparison with zero.
                    result = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.ExecuteNonQuery();
                }
                con.Close();
                if (result > 0) return true;
                else return false;
            }
        }

        /// <summary>
        /// Collects column values row by row like the other ReturnList overloads, with connection
        /// used unchanged as the connection string, as in RunQuery and the option methods.
        /// </summary>
        public static List<string> ReturnList(string connection, string command, string whatToParse)
        {
            List<string> result = new List<string>();

            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    var sqlReader = cmd.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        result.Add(Convert.ToString(sqlReader[whatToParse]));
                    }
                    con.Close();
                }

                return result;
            }
        }

        /// <summary>
        /// Performs the same lookup as the first GetHardOption overload, with the connection string
        /// passed last. The option name again comes from model, and the last matching row wins.
        /// </summary>
        public static HardOption GetHardOption(string manufacturer, string model, string connection, bool t)
        {
            Additional.HardOption result = new HardOption();
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "select * from Options_Hard WHERE upper(OptName) = @OptName";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@OptName", model.ToUpper());
                    using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        result.Manufacturer = reader["Manufacturer"].ToString();
                        result.Model = reader["Model"].ToString();
                        result.INs = reader["INs"].ToString();
                        result.OUTs = reader["OUTs"].ToString();
                        result.Comment = reader["Comment"].ToString();
                        result.Power = reader["Power"].ToString();
                        result.OptName = reader["OptName"].ToString();
                    }
                }
                con.Close();
            }

            return result;
        }

        /// <summary>
        /// Runs command as given and builds one HardOption per row. The result must contain the
        /// Manufacturer, Model, INs, OUTs, Comment, Power and OptName columns, or reading the first
        /// row throws. Extra columns are ignored, and the list keeps the query's row order.
        /// </summary>
        public static List<HardOption> GetHardOptions(string connection, string command)
        {
            List<Additional.HardOption> result = new List<HardOption>();
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        HardOption option = new HardOption();
                        option.Manufacturer = reader["Manufacturer"].ToString();
                        option.Model = reader["Model"].ToString();
                        option.INs = reader["INs"].ToString();
                        option.OUTs = reader["OUTs"].ToString();
                        option.Comment = reader["Comment"].ToString();
                        option.Power = reader["Power"].ToString();
                        option.OptName = reader["OptName"].ToString();
                        result.Add(option);
                    }
                }
                con.Close();
            }

            return result;
        }

        public static void CreateHardOption(string connection, HardOption ho)
        {
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // Parameters are added once, before the try, so the retry in catch reuses them
                    // and only the command text changes. Manufacturer and Model are again copied
                    // into Manuf and Mod.
                    cmd.Parameters.AddWithValue("@Manufacturer", ho.Manufacturer);
                    cmd.Parameters.AddWithValue("@Model", ho.Model);
                    cmd.Parameters.AddWithValue("@Comment", ho.Comment);
                    cmd.Parameters.AddWithValue("@Manuf", ho.Manufacturer);
                    cmd.Parameters.AddWithValue("@Mod", ho.Model);
                    cmd.Parameters.AddWithValue("@OptName", ho.OptName);
                    cmd.Parameters.AddWithValue("@INs", ho.INs);
                    cmd.Parameters.AddWithValue("@OUTs", ho.OUTs);
                    cmd.Parameters.AddWithValue("@Power", ho.Power);
                    // The two inserts differ only in the height column, named Heigth in the first
                    // and Height in the second. Whichever one the table accepts stores the row,
                    // and an error from the second attempt propagates. Width, height and Depth
                    // always get the text "0", and Counter_Options gets "No".
                    try
                    {

                        cmd.CommandText = "INSERT INTO Options_Hard (Manufacturer,Model,Comment,Manuf,Mod,OptName,INs,OUTs,Width,Heigth,Depth,Power,Counter_Options) VALUES (@Manufacturer,@Model,@Comment,@Manuf,@Mod,@OptName,@INs,@OUTs,'0','0','0',@Power,'No')";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        cmd.CommandText = "INSERT INTO Options_Hard (Manufacturer,Model,Comment,Manuf,Mod,OptName,INs,OUTs,Width,Height,Depth,Power,Counter_Options) VALUES (@Manufacturer,@Model,@Comment,@Manuf,@Mod,@OptName,@INs,@OUTs,'0','0','0',@Power,'No')";
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                con.Close();
            }
        }

        /// <summary>
        /// Looks up the Options table by upper-cased OptName, using model as the name. As with
        /// GetHardOption, later matching rows overwrite earlier ones, and with no match a
        /// SoftOption with unset fields is returned.
        /// </summary>
        public static SoftOption GetSoftOption(string manufacturer, string model, string connection)
        {
            Classes.SoftOption result = new Classes.SoftOption();
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "select * from Options WHERE upper(OptName) = @OptName";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@OptName", model.ToUpper());
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        result.Manufacturer = reader["Manufacturer"].ToString();
                        result.Model = reader["Model"].ToString();
                        result.Comment = reader["Comment"].ToString();
                        result.OptName = reader["OptName"].ToString();
                    }
                }
                con.Close();
            }

            return result;
        }

        /// <summary>
        /// Runs command as given and maps each row to a SoftOption. The result needs Manufacturer,
        /// Model, Comment and OptName columns, and its row order is kept.
        /// </summary>
        public static List<SoftOption> GetSoftOptions(string connection, string command)
        {
            List<SoftOption> result = new List<SoftOption>();
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        SoftOption option = new SoftOption();
                        option.Manufacturer = reader["Manufacturer"].ToString();
                        option.Model = reader["Model"].ToString();
                        option.Comment = reader["Comment"].ToString();
                        option.OptName = reader["OptName"].ToString();
                        result.Add(option);
                    }
                }
                con.Close();
            }

            return result;
        }

        /// <summary>
        /// Inserts into the Options table, which GetSoftOption and GetSoftOptions read, always
        /// setting Counter_Options to "No". Nothing here checks for an existing OptName. If the
        /// table accepts a second row with the same name, GetSoftOption returns whichever of them
        /// it reads last.
        /// </summary>
        public static void CreateSoftOption(string connection, Classes.SoftOption so)
        {
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = string.Format("INSERT INTO '{0}' (Manufacturer, Model, OptName, Comment, Counter_Options) VALUES (@Manufacturer,@Model,@OptName,@Comment,'No')", "Options");
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Manufacturer", so.Manufacturer);
                    cmd.Parameters.AddWithValue("@Model", so.Model);
                    cmd.Parameters.AddWithValue("@OptName", so.OptName);
                    cmd.Parameters.AddWithValue("@Comment", so.Comment);
                    cmd.ExecuteNonQuery();
                }
                con.Close();
            }
        }
    }
}
