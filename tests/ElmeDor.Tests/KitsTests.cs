/*
 * Tests that read kit data in three ways. KitsVM loads the Kits table from the Parameters.sqlite3
 * database in the folder named by the PathToDatabases setting, and narrows it by a search text.
 * SoftDatabase.ReturnKitsDevices maps rows of KitsDevices. EquipmentListVM and NewKitsVM read a
 * SpreadsheetLight workbook back. Each test builds its own tables and rows in a fresh TestFolder
 * before the code under test runs, so the needed order is: schema, rows, setting, and then the
 * reader.
 */
using System.IO;
using System.Linq;
using ElmeDor.Kits.VM;
using ElmeDor.VM;
using SpreadsheetLight;
using Xunit;

namespace ElmeDor.Tests
{
    public class KitsTests
    {
        [Fact]
        public void KitsAreListedAndFilteredByAPattern()
        {
            using (TestFolder folder = new TestFolder())
            {
                SoftDatabase.RunQuery(folder.Parameters, @"CREATE TABLE IF NOT EXISTS Kits ( id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            kit_title VARCHAR(250),
		                                                    kit_version VARCHAR(250))");
                SoftDatabase.RunQuery(folder.Parameters, "INSERT INTO Kits (kit_title, kit_version) VALUES ('Boardroom', 'v1'), ('Huddle room', 'v2'), ('Auditorium', 'large')");
                // This is set before KitsVM is constructed, because the next assertion expects the
                // constructor to have loaded all three rows already, in insertion order.
                Properties.Settings.Default.PathToDatabases = folder.Path;

                KitsVM kits = new KitsVM();
                Assert.Equal(new[] { "Boardroom", "Huddle room", "Auditorium" }, kits.KitsItems.Select(x => x.KitTitle));

                // The filter is expected to ignore case and match inside a title. "ROOM" matches
                // "Boardroom" and "Huddle room" but not "Auditorium".
                kits.KitsVMUpdate("ROOM");
                Assert.Equal(new[] { "Boardroom v1", "Huddle room v2" }, kits.KitsItems.Select(x => x.KitTitle + " " + x.KitVersion));
                // "large" appears only in the third row's kit_version, so the filter searches
                // versions as well as titles. ID is compared as the text "3", the AUTOINCREMENT id
                // of that third row.
                kits.KitsVMUpdate("large");
                Assert.Equal("3", Assert.Single(kits.KitsItems).ID);
            }
        }

        [Fact]
        public void AKitsDevicesAreReadByKit()
        {
            using (TestFolder folder = new TestFolder())
            {
                SoftDatabase.RunQuery(folder.Parameters, "CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), manufacturer VARCHAR(250), model VARCHAR(250), quantity VARCHAR(250))");
                SoftDatabase.RunQuery(folder.Parameters, "INSERT INTO KitsDevices (kit_id, manufacturer, model, quantity) VALUES ('1', 'Kramer', 'VS-88', '2'), ('2', 'QSC', 'Core', '1'), ('1', 'Extron', 'IN1608', '3')");

                // The whole query text is passed in, and the method only maps the columns it
                // returns. Rows with ids 1 and 3 match and come back in insertion order, with
                // quantity kept as text.
                var devices = SoftDatabase.ReturnKitsDevices(folder.Parameters, "SELECT * FROM KitsDevices WHERE kit_id='1'");

                Assert.Equal(new[] { "Kramer VS-88 x2", "Extron IN1608 x3" }, devices.Select(x => x.Manufacturer + " " + x.Model + " x" + x.Quantity));
            }
        }

        [Fact]
        public void AnEquipmentListWorkbookIsReadBackWithItsKits()
        {
            using (TestFolder folder = new TestFolder())
            {
                string workbook = Path.Combine(folder.Path, "list.xlsx");
                using (SLDocument sl = new SLDocument())
                {
                    sl.AddWorksheet("Equipment List");
                    // The fourth row holds a kit name with blank Model and Quantity. The assertion
                    // further down expects only the two rows above it as equipment, so neither
                    // this row nor the one after it is returned.
                    string[][] rows = { new[] { "Manufacturer", "Model", "Quantity" }, new[] { "Kramer", "VS-88", "2" }, new[] { "Extron", "IN1608", "1" }, new[] { "Boardroom v1", "", "" }, new[] { "QSC", "Core", "4" } };
                    for (int i = 0; i < rows.Length; i++)
                        for (int j = 0; j < 3; j++)
                            sl.SetCellValue(i + 1, j + 1, rows[i][j]);
                    sl.AddWorksheet("Kits");
                    sl.SetCellValue(1, 1, "Kit");
                    sl.SetCellValue(1, 2, "Quantity");
                    sl.SetCellValue(2, 1, "Boardroom v1");
                    sl.SetCellValue(2, 2, "3");
                    // The Equipment List sheet is made current, and the default Sheet1 is removed,
                    // so the saved file has just the two named sheets.
                    sl.SelectWorksheet("Equipment List");
                    sl.DeleteWorksheet("Sheet1");
                    sl.SaveAs(workbook);
                }

                // Both readers open the same file by path. The equipment rows are expected from
                // the Equipment List sheet and the kit with its quantity from the Kits sheet.
                var items = EquipmentListVM.GetExcelItems(workbook);
                var kits = NewKitsVM.GetExcelItems(workbook);

                Assert.Equal(new[] { "Kramer VS-88 2", "Extron IN1608 1" }, items.Select(x => x.Manufacturer + " " + x.Model + " " + x.Quantity));
                Assert.Equal("Boardroom v1 3", kits.Select(x => x.Kit + " " + x.Quantity).Single());
            }
        }
    }
}
