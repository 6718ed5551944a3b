/*
 * Checks that rows inserted into the Analogs table come back from SoftDatabase.ReturnAnalogs as
 * manufacturer and model pairs, in the order they were inserted. The table is created with the
 * CreateAnalogsTable statement in a temporary folder's database.
 */
using System.Linq;
using Xunit;

namespace ElmeDor.Tests
{
    public class AnalogsTests
    {
        [Fact]
        public void PairsInTheAnalogsTableAreReadBack()
        {
            using (TestFolder folder = new TestFolder())
            {
                SoftDatabase.RunQuery(folder.Parameters, ElmeDor.Analogs.GUI.Analogs.CreateAnalogsTable);
                SoftDatabase.RunQuery(folder.Parameters, "INSERT INTO Analogs(manufacturer1,model1,manufacturer2,model2) VALUES('Kramer','VS-88','Extron','IN1608'), ('QSC','Core','Biamp','Tesira')");

                var pairs = SoftDatabase.ReturnAnalogs(folder.Parameters, "SELECT * FROM Analogs");

                // Each pair is joined into one string, so a single assertion checks all four
                // fields and the order of both rows.
                Assert.Equal(new[] { "Kramer VS-88 = Extron IN1608", "QSC Core = Biamp Tesira" },
                    pairs.Select(x => x.Manufacturer1 + " " + x.Model1 + " = " + x.Manufacturer2 + " " + x.Model2));
            }
        }
    }
}
