/*
 * Merges one device database into the same-named database in a base folder; both are SQLite files
 * with an .xml extension. If the base folder has no file of that name, the source is copied in
 * whole. Otherwise each model in the source's Full_Table that the local Full_Table lacks is found
 * in its source manufacturer table. That table is created locally, with triggers that mirror its
 * rows into Full_Table, and the device row is copied. The four-argument constructor also copies
 * missing hard and soft options, records what it copied in copied, and then resets the Options and
 * Options_Hard flags of local user rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using ElmeDor.Additional;
using ElmeDor.SQLite;
using ElmeDor.Classes;

namespace ElmeDor.Merging
{
    public class MergeDatabases
    {
        /// <summary>
        /// Filled only by the four-argument constructor, with one entry per copied option or
        /// device, each tagged with fileName; the three-argument constructor never assigns it, so
        /// it stays null there.
        /// </summary>
        public List<CopiedDevice> copied;

        /// <summary>
        /// Объединение баз данных
        /// </summary>
        public MergeDatabases(string fullPath, string fileName, string addressOfBases)
        {
            // File names are compared without their extension, so any file in the folder whose
            // base name equals fileName counts as an existing database, while the copy and all
            // later paths use fileName plus .xml.
            List<string> paths = Directory.GetFiles(addressOfBases).ToList();
            List<string> names = paths.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();

            //Если файла с таким имененем нет, добавляем полностью этот файл
            if (!names.Contains(fileName))
            {
                // With no local database there is nothing to merge into, so the source file simply
                // becomes the local database and the constructor ends.
                File.Copy(fullPath, Path.Combine(addressOfBases, fileName + ".xml"));
                MessageBox.Show($"There was not a database {fileName}, so the file was just imported");
                return;
            }
            string localPath = Path.Combine(addressOfBases, fileName + ".xml");
            // When the source already is the local file there is nothing to merge.
            if (fullPath == localPath)
                return;

            string modelsQuery = "SELECT Model from Full_Table";
            // Both model lists come from Full_Table, the combined table that the per-manufacturer
            // tables feed through triggers; a source model counts as missing only if its exact
            // Model text is absent locally.
            List<string> selectedDevices = SQLiteMethods.ReturnList(fullPath, modelsQuery, "Model", false);
            List<string> currentDevices = SQLiteMethods.ReturnList(localPath, modelsQuery, "Model", false);
            // Every remaining user table is treated as one manufacturer table; Full_Table,
            // Parameters, Options, Options_Hard and SQLite's internal tables are filtered out, and
            // the same list is built for both files.
            string tablesQuery = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' AND name NOT LIKE 'Full_Table' and name NOT LIKE 'Parameters' and name NOT LIKE 'Options' and name NOT LIKE 'Options_Hard';";
            List<string> selectedManufacturers = SQLiteMethods.ReturnList(fullPath, tablesQuery, "name", false);
            List<string> currentManufacturers = SQLiteMethods.ReturnList(localPath, tablesQuery, "name", false);
            foreach (var dev in selectedDevices)
            {
                // Stays empty if no source manufacturer table holds the model.
                string tabToInsert = "";
                //Если устройство не найдено в текущей базе данных
                if (!currentDevices.Contains(dev))
                {
                    //Ищем производителя, в выбранной базе, для устройства
                    foreach (string manufacturerTable in selectedManufacturers)
                    {
                        // The lookup is built from the source file's folder and fileName, not from
                        // fullPath itself, so the source is expected to be named fileName.xml;
                        // because of the break, the first table holding the model wins.
                        bool exists = SQLiteMethods.CheckIfDeviceExistsInTable(Path.GetDirectoryName(fullPath), fileName, manufacturerTable, dev);
                        if (exists)
                        {
                            tabToInsert = manufacturerTable;
                            break;
                        }
                    }
                    //Если результат поиска не содержится в текущей базе данных
                    if (!currentManufacturers.Contains(tabToInsert))
                    {
                        // The new table gets the column set the triggers below copy: Manufacturer
                        // and Manuf default to fileName, Options and Options_Hard to No, Type to
                        // Square and User to Yes.
                        string createTable = $@"CREATE TABLE IF NOT EXISTS '{Escape(tabToInsert)}' (
                            ID           INTEGER PRIMARY KEY,
                            Manufacturer STRING  CONSTRAINT '{Escape(fileName)}' DEFAULT '{Escape(fileName)}',
                            Model        STRING,
                            Comment      STRING,
                            Manuf        STRING  CONSTRAINT '{Escape(fileName)}' DEFAULT '{Escape(fileName)}',
                            Mod          STRING,
                            Sysname      STRING,
                            INs          STRING,
                            OUTs         STRING,
                            Width        DOUBLE,
                            Height       DOUBLE,
                            Depth        DOUBLE,
                            Power        DOUBLE,
                            Options      STRING  CONSTRAINT [No] DEFAULT [No],
                            Options_Hard STRING  CONSTRAINT [No] DEFAULT [No],
                            Type         STRING  CONSTRAINT Square DEFAULT Square,
                            User         STRING  CONSTRAINT Yes DEFAULT Yes
                            );";
                        SoftDatabase.RunQuery($"Data Source={localPath}", createTable);
                        // Deleting a row from the manufacturer table removes the Full_Table rows
                        // with the same Model, but only those marked User = 'Yes'.
                        string qDelete = $@"CREATE TRIGGER 'Delete_From_Full_Because_{Escape(tabToInsert)}' AFTER DELETE ON '{Escape(tabToInsert)}' BEGIN DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';END;";
                        SoftDatabase.RunQuery($"Data Source={localPath}", qDelete);
                        // Every insert into the new table copies all sixteen data columns into
                        // Full_Table, so a device written to the manufacturer table also appears
                        // in the combined list.
                        string qInsert = $@"CREATE TRIGGER 'Insert_to_Full_from_{Escape(tabToInsert)}'
        AFTER INSERT
        ON '{Escape(tabToInsert)}'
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
                        SoftDatabase.RunQuery($"Data Source={localPath}", qInsert);
                        // Rows are matched on OLD.Model, so renaming a model in the manufacturer
                        // table still finds and renames its Full_Table row.
                        string qUpdate = $@"CREATE TRIGGER 'Update_Full_Because_{Escape(tabToInsert)}'
        AFTER UPDATE
        ON '{Escape(tabToInsert)}'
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
                        SoftDatabase.RunQuery($"Data Source={localPath}", qUpdate);
                        // Recording the table stops a later device of the same manufacturer from
                        // running the CREATE TRIGGER statements again; those have no IF NOT EXISTS
                        // and would clash with the existing triggers.
                        currentManufacturers.Add(tabToInsert);
                    }

                    // The device is read from the source file through a connection string built
                    // the same way as the lookup path, then written into the local table under
                    // addressOfBases.
                    string ConnectString = @"Data Source=" + Path.GetDirectoryName(fullPath) + $@"\{fileName}.xml;Version=3";
                    Device device = SQLiteMethods.GetDeviceInfo(fileName, tabToInsert, fileName, dev, ConnectString);
                    SQLiteMethods.InsertDeviceToTable(addressOfBases, fileName, tabToInsert, device);
                }
            }
            // Shown once after the loop, even when no model was missing.
            MessageBox.Show("Merging was done");
        }

        /// <summary>
        /// Same merge as the other constructor, plus option copying and flag recalculation; when
        /// fullPath equals the local path it skips only the copying and still recalculates the
        /// flags.
        /// </summary>
        public MergeDatabases(string fullPath, string fileName, string addressOfBases, bool check)
        {
            copied = new List<CopiedDevice>();

            List<string> paths = Directory.GetFiles(addressOfBases).ToList();
            List<string> names = paths.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();

            // connectStringUpdate points at the source file (its folder plus fileName.xml) and
            // connectStringSave at the local file; both join the parts with a backslash.
            string connectStringUpdate = @"Data Source=" + Path.GetDirectoryName(fullPath) + $@"\{fileName}.xml;Version=3";
            string connectStringSave = $@"Data Source={addressOfBases}\{fileName}.xml;Version=3";

            //Если файла с таким имененем нет, добавляем полностью этот файл
            if (!names.Contains(fileName))
            {
                File.Copy(fullPath, Path.Combine(addressOfBases, fileName + ".xml"));
                MessageBox.Show($"There was not a database {fileName}, so the file was just imported");
                return;
            }

            string qHard = "select * from Options_Hard";
            // Options are read from both files after the missing-file check, so both fileName.xml
            // files exist at this point.
            var savedHardOptions = SQLiteMethods.GetHardOptions(connectStringUpdate, qHard);
            string qSoft = "select * from Options";
            var savedSoftOptions = SQLiteMethods.GetSoftOptions(connectStringUpdate, qSoft);
            // The local option lists are read before anything is copied, so they hold only what
            // the local file already had; the flag pass below checks these and the source lists
            // together to cover copied options.
            var hardOptions = SQLiteMethods.GetHardOptions(connectStringSave, qHard);
            var softOptions = SQLiteMethods.GetSoftOptions(connectStringSave, qSoft);
            string localPath = Path.Combine(addressOfBases, fileName + ".xml");

            string modelsQuery = "SELECT Model from Full_Table";
            string tablesQuery = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' AND name NOT LIKE 'Full_Table' and name NOT LIKE 'Parameters' and name NOT LIKE 'Options' and name NOT LIKE 'Options_Hard';";
            if (fullPath != localPath)
            {
                List<string> selectedDevices = SQLiteMethods.ReturnList(fullPath, modelsQuery, "Model", false);
                List<string> currentDevices = SQLiteMethods.ReturnList(localPath, modelsQuery, "Model", false);
                List<string> selectedManufacturers = SQLiteMethods.ReturnList(fullPath, tablesQuery, "name", false);
                List<string> currentManufacturers = SQLiteMethods.ReturnList(localPath, tablesQuery, "name", false);

                foreach (var item in savedHardOptions)
                {
                    // An option is identified by its Model and OptName pair only; other fields are
                    // not compared, so a local option with the same pair but different contents is
                    // left unchanged.
                    var existing = hardOptions.Where(x => x.Model == item.Model && x.OptName == item.OptName).ToList();
                    if (existing.Count == 0)
                    {
                        SQLiteMethods.CreateHardOption(connectStringSave, item);
                        // Options are recorded under their option name, while devices further down
                        // are recorded under their model.
                        copied.Add(new CopiedDevice(fileName, item.OptName));
                    }
                }
                foreach (var item in savedSoftOptions)
                {
                    var existing = softOptions.Where(x => x.Model == item.Model && x.OptName == item.OptName).ToList();
                    if (existing.Count == 0)
                    {
                        SQLiteMethods.CreateSoftOption(connectStringSave, item);
                        copied.Add(new CopiedDevice(fileName, item.OptName));
                    }
                }

                foreach (var dev in selectedDevices)
                {
                    string tabToInsert = "";
                    //Если устройство не найдено в текущей базе данных
                    if (!currentDevices.Contains(dev))
                    {
                        //Ищем производителя, в выбранной базе, для устройства
                        foreach (string manufacturerTable in selectedManufacturers)
                        {
                            bool exists = SQLiteMethods.CheckIfDeviceExistsInTable(Path.GetDirectoryName(fullPath), fileName, manufacturerTable, dev);
                            if (exists)
                            {
                                tabToInsert = manufacturerTable;
                                break;
                            }
                        }
                        //Если результат поиска не содержится в текущей базе данных
                        if (!currentManufacturers.Contains(tabToInsert))
                        {
                            string createTable = $@"CREATE TABLE IF NOT EXISTS '{Escape(tabToInsert)}' (
                            ID           INTEGER PRIMARY KEY,
                            Manufacturer STRING  CONSTRAINT '{Escape(fileName)}' DEFAULT '{Escape(fileName)}',
                            Model        STRING,
                            Comment      STRING,
                            Manuf        STRING  CONSTRAINT '{Escape(fileName)}' DEFAULT '{Escape(fileName)}',
                            Mod          STRING,
                            Sysname      STRING,
                            INs          STRING,
                            OUTs         STRING,
                            Width        DOUBLE,
                            Height       DOUBLE,
                            Depth        DOUBLE,
                            Power        DOUBLE,
                            Options      STRING  CONSTRAINT [No] DEFAULT [No],
                            Options_Hard STRING  CONSTRAINT [No] DEFAULT [No],
                            Type         STRING  CONSTRAINT Square DEFAULT Square,
                            User         STRING  CONSTRAINT Yes DEFAULT Yes
                            );";
                            SoftDatabase.RunQuery($"Data Source={localPath}", createTable);
                            string qDelete = $@"CREATE TRIGGER 'Delete_From_Full_Because_{Escape(tabToInsert)}' AFTER DELETE ON '{Escape(tabToInsert)}' BEGIN DELETE FROM Full_Table WHERE OLD.Model = Model AND User = 'Yes';END;";
                            SoftDatabase.RunQuery($"Data Source={localPath}", qDelete);
                            string qInsert = $@"CREATE TRIGGER 'Insert_to_Full_from_{Escape(tabToInsert)}'
        AFTER INSERT
        ON '{Escape(tabToInsert)}'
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
                            SoftDatabase.RunQuery($"Data Source={localPath}", qInsert);
                            string qUpdate = $@"CREATE TRIGGER 'Update_Full_Because_{Escape(tabToInsert)}'
        AFTER UPDATE
        ON '{Escape(tabToInsert)}'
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
                            SoftDatabase.RunQuery($"Data Source={localPath}", qUpdate);
                            currentManufacturers.Add(tabToInsert);
                        }

                        Device device = SQLiteMethods.GetDeviceInfo(fileName, tabToInsert, fileName, dev, connectStringUpdate);
                        SQLiteMethods.InsertDeviceToTable(addressOfBases, fileName, tabToInsert, device);
                        copied.Add(new CopiedDevice(fileName, device.Model));

                    }
                }
            }


            // This pass also runs when the source was the local file itself; it rereads the merged
            // state from the local file.
            List<string> models = SQLiteMethods.ReturnList(localPath, modelsQuery, "Model", false);
            List<string> tableNames = SQLiteMethods.ReturnList(localPath, tablesQuery, "name", false);
            // Maps each manufacturer table to its models, so every Full_Table model can be traced
            // to its table without a further query per model.
            Dictionary<string, List<string>> tables = new Dictionary<string, List<string>>();
            foreach (var item in tableNames)
            {
                string tableModelsQuery = $"SELECT Model from '{Escape(item)}'";
                tables.Add(item, SQLiteMethods.ReturnList(localPath, tableModelsQuery, "Model", false));
            }

            foreach (var model in models)
            {
                string deviceTable = "";
                foreach (var item in tables)
                {
                    // There is no break, so if several tables hold the same model the last one
                    // enumerated is used; if none holds it, deviceTable stays empty.
                    if (item.Value.Contains(model))
                    {
                        deviceTable = item.Key;
                    }
                }
                // Options becomes Yes when either the local list read before copying or the source
                // list has a soft option for this model; for example, a model whose only soft
                // option sits in the source gets Yes because that option was copied above.
                // Otherwise the flag is reset to No.
                if (softOptions.ToList().Where(x => x.Model == model).ToList().Count > 0 || savedSoftOptions.ToList().Where(x => x.Model == model).ToList().Count > 0)
                {
                    // Only rows whose Manufacturer equals fileName and whose User is Yes change;
                    // for tables created above, the AFTER UPDATE trigger then carries the new
                    // value into Full_Table.
                    SoftDatabase.RunQuery(connectStringSave, $"UPDATE '{Escape(deviceTable)}' SET Options = 'Yes' WHERE Manufacturer = '{Escape(fileName)}' AND Model = '{Escape(model)}' AND User = 'Yes'");
                }
                else
                {
                    SoftDatabase.RunQuery(connectStringSave, $"UPDATE '{Escape(deviceTable)}' SET Options = 'No' WHERE Manufacturer = '{Escape(fileName)}' AND Model = '{Escape(model)}' AND User = 'Yes'");
                }
                // Options_Hard follows the same rule, using the hard option lists.
                if (hardOptions.ToList().Where(x => x.Model == model).ToList().Count > 0 || savedHardOptions.ToList().Where(x => x.Model == model).ToList().Count > 0)
                {
                    SoftDatabase.RunQuery(connectStringSave, $"UPDATE '{Escape(deviceTable)}' SET Options_Hard = 'Yes' WHERE Manufacturer = '{Escape(fileName)}' AND Model = '{Escape(model)}' AND User = 'Yes'");
                }
                else
                {
                    SoftDatabase.RunQuery(connectStringSave, $"UPDATE '{Escape(deviceTable)}' SET Options_Hard = 'No' WHERE Manufacturer = '{Escape(fileName)}' AND Model = '{Escape(model)}' AND User = 'Yes'");
                }
            }
        }

        /// <summary>
        /// Returns the very list the constructor filled, not a copy, so callers see and can change
        /// the same instance.
        /// </summary>
        public List<CopiedDevice> ReturnList()
        {
            return copied;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a single-quoted SQL string or
        /// identifier, e.g. AB'C becomes AB''C; null passes through as null.
        /// </summary>
        private static string Escape(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
