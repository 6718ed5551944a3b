/*
 * Builds a manufacturer database as a SQLite file named after the manufacturer with an .xml
 * extension, and returns its connection string. It creates Full_Table, Options and Options_Hard.
 * Then, for each name in tables, it creates a table with Full_Table's columns plus an ID, and two
 * triggers that keep Full_Table in step with that table.
 */
using System.Data.SQLite;
using ElmeDor;

namespace ElmeDor.Tests
{
    /// <summary>A manufacturer database made as "Add manufacturer" and "Add table" make it (MainWindow).</summary>
    public static class ManufacturerDatabase
    {
        public static string Create(string addressOfBases, string manufacturer, params string[] tables)
        {
            // The file path is joined with a backslash. The same path is used for CreateFile on
            // the next line.
            string connection = "Data Source=" + addressOfBases + @"\" + manufacturer + ".xml;Version=3";
            // The empty database file is created first, and the schema statements then run against
            // it through the connection string.
            SQLiteConnection.CreateFile(addressOfBases + @"\" + manufacturer + ".xml");
            SoftDatabase.RunQuery(connection, "create table IF NOT EXISTS [Full_Table] ([Manufacturer] STRING, [Model] STRING, [Comment] STRING, [Manuf] STRING, [Mod] STRING, [Sysname] STRING, [INs] STRING, [OUTs] STRING, [Width] DOUBLE, [Height] DOUBLE, [Depth] DOUBLE, [Power] DOUBLE, [Options] STRING DEFAULT No,[Options_Hard] STRING DEFAULT No, [Type] STRING DEFAULT Square, [User] STRING Default Yes)");
            SoftDatabase.RunQuery(connection, "create table IF NOT EXISTS [Options] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [OptName] STRING, [Comment] STRING, [Counter_Options] STRING)");
            SoftDatabase.RunQuery(connection, "create table IF NOT EXISTS [Options_Hard] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Manufacturer] STRING, [Model] STRING, [Manuf] STRING DEFAULT No, [Mod] STRING DEFAULT No, [OptName] STRING, [INs] STRING, [OUTs] STRING, [Comment] STRING, [Width] DOUBLE DEFAULT 0,[Heigth] DOUBLE DEFAULT 0,[Depth] DOUBLE DEFAULT 0,[Power] DOUBLE DEFAULT 0,[Counter_Options] STRING Default No)");
            // This one list feeds both sides of the insert trigger. Replace turns "Manufacturer,
            // Model" into "Manufacturer, NEW.Model", and the leading "NEW." added in the statement
            // completes the first column. The VALUES list therefore names the inserted row's
            // columns in the same order as the column list.
            const string columns = "Manufacturer, Model, Comment, Manuf, Mod, Sysname, INs, OUTs, Width, Height, Depth, Power, Options, Options_Hard, Type, User";
            foreach (string link in tables)
            {
                // There is no IF NOT EXISTS here, so passing the same name twice in tables makes
                // the second CREATE fail.
                SoftDatabase.RunQuery(connection, "CREATE TABLE '" + link + "' ([ID] INTEGER PRIMARY KEY AUTOINCREMENT,[Manufacturer] STRING, [Model] STRING, [Comment] STRING, [Manuf] STRING, [Mod] STRING, [Sysname] STRING, [INs] STRING, [OUTs] STRING, [Width] DOUBLE, [Height] DOUBLE, [Depth] DOUBLE, [Power] DOUBLE, [Options] STRING DEFAULT No,[Options_Hard] STRING DEFAULT No, [Type] STRING DEFAULT Square, [User] STRING DEFAULT Yes)");
                // The delete matches on Model and User = 'Yes' only. Removing one row therefore
                // deletes every matching Full_Table row with that model, whichever table it was
                // copied from.
                SoftDatabase.RunQuery(connection, "CREATE TRIGGER Delete_From_Full_Because_" + link + " AFTER DELETE ON \"" + link + "\" BEGIN     DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';END;");
                SoftDatabase.RunQuery(connection, "CREATE TRIGGER Insert_to_Full_from_" + link + " AFTER INSERT ON '" + link + "' BEGIN INSERT INTO Full_Table (" + columns + ") VALUES (NEW." + columns.Replace(", ", ", NEW.") + "); END;");
            }
            return connection;
        }
    }
}
