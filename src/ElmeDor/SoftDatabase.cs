/*
 * Static helpers that run SQL text against an SQLite database named by a connection string, each
 * call opening and disposing its own connection. RunQuery executes a statement with no result;
 * ReturnValue reads a single scalar as a string; the list methods read every row into strings or
 * into Parameter, Analog, Kit, KitDevice or KitAdditional objects by fixed column names. Errors
 * are swallowed: list methods return whatever rows were read before the exception, ReturnValue
 * yields an empty string when execution fails, and RunQuery gives no sign at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

using ZenvaVan;
using ElmeDor.Classes;

namespace ElmeDor
{
    public static class SoftDatabase
    {
        /// <summary>
        /// Executes command as one non-query statement; any exception, from opening the connection
        /// or from the SQL itself, is discarded, so callers cannot tell whether the change was
        /// applied.
        /// </summary>
        public static void RunQuery(string connection, string command)
        {
            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    // Each call opens its own connection, and the using block disposes it even
                    // when the statement throws.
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
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text. Opening the connection sits outside
        /// the try, so an unreachable database throws to the caller, while execution errors give an
        /// empty string.
        /// </summary>
        public static string ReturnValue(string connection, string command)
        {
            string ret;
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;

                    try
                    {
                        // ExecuteScalar gives null when no row comes back; ToString on null throws
                        // and lands in the catch, so an empty result also yields an empty string.
                        // A NULL column arrives as DBNull, whose text is empty too.
                        ret = cmd.ExecuteScalar().ToString();
                    }
                    catch (Exception)
                    {
                        ret = "";
                    }
                }

                con.Close();
            }

            return ret;
        }

        private static string ReturnValue(string connection, string command, string id)
        {
            string ret;
            using (SQLiteConnection con = new SQLiteConnection(connection))
            {
                con.Open();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    // Binding the id as a parameter keeps the row value out of the SQL text.
                    cmd.Parameters.AddWithValue("@id", id);

                    try
                    {
                        ret = cmd.ExecuteScalar().ToString();
                    }
                    catch (Exception)
                    {
                        ret = "";
                    }
                }

                con.Close();
            }

            return ret;
        }

        /// <summary>
        /// Reads the column named whatToParse from every row into a list of strings, in the order
        /// the query returns them.
        /// </summary>
        public static List<string> ReturnList(string connection, string command, string whatToParse)
        {
            List<string> ret = new List<string>();

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    con.Open();

                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            // Convert.ToString turns DBNull into an empty string. A column name
                            // absent from the result throws on the first row, and the catch then
                            // returns the list as it stands, here empty.
                            ret.Add(Convert.ToString(reader[whatToParse]));
                        }
                    }

                    con.Close();
                }

                return ret;
            }
            catch (Exception)
            {
                // Returns the rows collected before the failure, so an empty or short list can
                // mean either few rows or an error.
                return ret;
            }
        }

        /// <summary>
        /// Builds one Parameter per row from the manufacturer, model, value and parameter columns
        /// of the query result.
        /// </summary>
        public static List<Parameter> ReturnParameters(string connection, string command)
        {
            List<Parameter> ret = new List<Parameter>();

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    con.Open();

                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            Parameter p = new Parameter();
                            p.Manufacturer = reader["manufacturer"].ToString();
                            p.Model = reader["model"].ToString();
                            p.Value = reader["value"].ToString();
                            // The parameter column holds an id; for each row a second connection
                            // is opened while this reader is still open, and the matching text
                            // from the Parameters table is stored, or an empty string when no row
                            // matches or the lookup fails. With N rows this makes N extra queries.
                            p.ParameterForeign = ReturnValue(connection, "SELECT parameter FROM Parameters WHERE id=@id", reader["parameter"].ToString());
                            ret.Add(p);
                        }
                    }

                    con.Close();
                }

                return ret;
            }
            catch (Exception)
            {
                return ret;
            }
        }

        /// <summary>
        /// Maps each row's manufacturer1, model1, manufacturer2 and model2 columns onto one Analog;
        /// a missing column stops reading and the rows read so far are returned.
        /// </summary>
        public static List<Analog> ReturnAnalogs(string connection, string command)
        {
            List<Analog> ret = new List<Analog>();

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    con.Open();

                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            Analog a = new Analog();
                            a.Manufacturer1 = reader["manufacturer1"].ToString();
                            a.Model1 = reader["model1"].ToString();
                            a.Manufacturer2 = reader["manufacturer2"].ToString();
                            a.Model2 = reader["model2"].ToString();
                            ret.Add(a);
                        }
                    }

                    con.Close();
                }

                return ret;
            }
            catch (Exception)
            {
                return ret;
            }
        }

        /// <summary>
        /// Maps the id, kit_title and kit_version columns into Kit objects, keeping the id as the
        /// text ToString produces.
        /// </summary>
        public static List<Kit> ReturnKits(string connection, string command)
        {
            List<Kit> ret = new List<Kit>();

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    con.Open();

                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            Kit k = new Kit();
                            k.ID = reader["id"].ToString();
                            k.KitTitle = reader["kit_title"].ToString();
                            k.KitVersion = reader["kit_version"].ToString();
                            ret.Add(k);
                        }
                    }

                    con.Close();
                }

                return ret;
            }
            catch (Exception)
            {
                return ret;
            }
        }

        /// <summary>
        /// Maps id, kit_id, manufacturer, model and quantity into KitDevice objects; quantity stays
        /// a string, so numeric use must parse it.
        /// </summary>
        public static List<KitDevice> ReturnKitsDevices(string connection, string command)
        {
            List<KitDevice> ret = new List<KitDevice>();

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    con.Open();

                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            KitDevice kd = new KitDevice();
                            kd.ID = reader["id"].ToString();
                            kd.KitID = reader["kit_id"].ToString();
                            kd.Manufacturer = reader["manufacturer"].ToString();
                            kd.Model = reader["model"].ToString();
                            kd.Quantity = reader["quantity"].ToString();
                            ret.Add(kd);
                        }
                    }

                    con.Close();
                }

                return ret;
            }
            catch (Exception)
            {
                return ret;
            }
        }

        /// <summary>
        /// Maps id, kit_id, description and quantity into KitAdditional objects, with the same
        /// handling as the other list readers: a failure returns the partial list.
        /// </summary>
        public static List<KitAdditional> ReturnKitsAdditional(string connection, string command)
        {
            List<KitAdditional> ret = new List<KitAdditional>();

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(connection))
                {
                    con.Open();

                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            KitAdditional ka = new KitAdditional();
                            ka.ID = reader["id"].ToString();
                            ka.KitID = reader["kit_id"].ToString();
                            ka.Description = reader["description"].ToString();
                            ka.Quantity = reader["quantity"].ToString();
                            ret.Add(ka);
                        }
                    }

                    con.Close();
                }

                return ret;
            }
            catch (Exception)
            {
                return ret;
            }
        }
    }
}
