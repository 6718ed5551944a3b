/*
 * Round-trip tests for the parameters workbook. ParametersMethod.ExportParameters writes a
 * folder's Parameters.sqlite3 to an .xlsx file, and ParametersExcel.ImportExcelWithParameters
 * loads such a file into another folder's database. The tests check that parameter names keep
 * their order, that an import replaces what the target held, and that a blank header column is
 * skipped.
 */
using System.IO;
using System.Linq;
using SpreadsheetLight;
using Xunit;
using ZenvaVan;

namespace ElmeDor.Tests
{
    public class ParametersExcelTests
    {
        /// <summary>
        /// Each Devices row is flattened to "manufacturer|model|parameter|value", and the strings
        /// are sorted, so two databases compare equal whatever their row order.
        /// </summary>
        private static string[] Table(string connection)
        {
            // ParameterForeign carries the parameter's name rather than its id. The same data
            // stored under different ids therefore gives the same strings.
            return SoftDatabase.ReturnParameters(connection, "SELECT * FROM Devices")
                .Select(x => x.Manufacturer + "|" + x.Model + "|" + x.ParameterForeign + "|" + x.Value).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void ExportedParametersImportBackTheSame()
        {
            using (TestFolder source = new TestFolder())
            using (TestFolder target = new TestFolder())
            {
                string connection = source.CreateParameters();
                SoftDatabase.RunQuery(connection, "INSERT INTO Parameters (parameter) VALUES ('Weight'), ('Price'), ('Colour')");
                // The parameter column holds the ids 1 to 3 given by AUTOINCREMENT to the three
                // names inserted just above, in that order.
                SoftDatabase.RunQuery(connection, "INSERT INTO Devices (manufacturer, model, value, parameter) VALUES ('Kramer', 'VS-88', '2.5', 1), ('Kramer', 'VS-88', '900', 2), ('Extron', 'IN1608', 'Black', 3)");
                string workbook = Path.Combine(source.Path, "parameters.xlsx");

                ParametersMethod.ExportParameters(source.Path, workbook);
                // CreateParameters is never called on the target, so the import must create the
                // Parameters and Devices tables itself.
                ParametersExcel.ImportExcelWithParameters(target.Path, workbook);

                // The names must come back in their original order, not sorted.
                Assert.Equal(new[] { "Weight", "Price", "Colour" }, SoftDatabase.ReturnList(target.Parameters, "SELECT * FROM Parameters", "parameter"));
                Assert.Equal(Table(connection), Table(target.Parameters));
            }
        }

        [Fact]
        public void AnImportReplacesTheValuesThatWereThere()
        {
            using (TestFolder source = new TestFolder())
            using (TestFolder target = new TestFolder())
            {
                string connection = source.CreateParameters();
                SoftDatabase.RunQuery(connection, "INSERT INTO Parameters (parameter) VALUES ('Weight')");
                SoftDatabase.RunQuery(connection, "INSERT INTO Devices (manufacturer, model, value, parameter) VALUES ('Kramer', 'VS-88', '3', 1)");
                // The target already holds Height and Weight, with different ids from the source.
                // It also holds values for a device that is not in the workbook.
                string old = target.CreateParameters();
                SoftDatabase.RunQuery(old, "INSERT INTO Parameters (parameter) VALUES ('Height'), ('Weight')");
                SoftDatabase.RunQuery(old, "INSERT INTO Devices (manufacturer, model, value, parameter) VALUES ('Kramer', 'VS-88', '1U', 1), ('Kramer', 'VS-88', '2', 2), ('QSC', 'Core', '7', 2)");
                string workbook = Path.Combine(source.Path, "parameters.xlsx");

                ParametersMethod.ExportParameters(source.Path, workbook);
                ParametersExcel.ImportExcelWithParameters(target.Path, workbook);

                // Height and the other device's value are both gone afterwards, so the import
                // replaces the tables' contents rather than merging into them.
                Assert.Equal(new[] { "Weight" }, SoftDatabase.ReturnList(target.Parameters, "SELECT * FROM Parameters", "parameter"));
                Assert.Equal(new[] { "Kramer|VS-88|Weight|3" }, Table(target.Parameters));
            }
        }

        [Fact]
        public void AnEmptyHeaderCellDoesNotLoseTheParametersToItsRight()
        {
            using (TestFolder target = new TestFolder())
            {
                string workbook = Path.Combine(target.Path, "parameters.xlsx");
                // The workbook is written directly in the default sheet, with no export, so the
                // importer's header handling is tested alone.
                using (SLDocument sl = new SLDocument())
                {
                    // The header has a blank fourth column between Weight and Price. The import
                    // must skip that column and still read Price from the fifth.
                    string[] header = { "Manufacturer", "Model", "Weight", "", "Price" };
                    string[] row = { "Kramer", "VS-88", "2.5", "", "900" };
                    for (int i = 0; i < header.Length; i++)
                    {
                        sl.SetCellValue(1, i + 1, header[i]);
                        sl.SetCellValue(2, i + 1, row[i]);
                    }
                    sl.SaveAs(workbook);
                }

                ParametersExcel.ImportExcelWithParameters(target.Path, workbook);

                Assert.Equal(new[] { "Weight", "Price" }, SoftDatabase.ReturnList(target.Parameters, "SELECT * FROM Parameters", "parameter"));
                // The strings are sorted by Table, which is why Price comes before Weight.
                Assert.Equal(new[] { "Kramer|VS-88|Price|900", "Kramer|VS-88|Weight|2.5" }, Table(target.Parameters));
            }
        }
    }
}
