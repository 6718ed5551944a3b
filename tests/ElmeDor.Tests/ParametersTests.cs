/*
 * One test showing that SoftDatabase.ReturnParameters runs the given query on Devices. Each
 * returned value carries the name of its parameter, found through the row's foreign key into
 * Parameters.
 */
using System.Linq;
using Xunit;

namespace ElmeDor.Tests
{
    public class ParametersTests
    {
        [Fact]
        public void ReturnParametersReadsADevicesValuesWithTheirParameterNames()
        {
            using (TestFolder folder = new TestFolder())
            {
                string connection = folder.CreateParameters();
                SoftDatabase.RunQuery(connection, "INSERT INTO Parameters (parameter) VALUES ('Weight'), ('Price')");
                SoftDatabase.RunQuery(connection, "INSERT INTO Devices (manufacturer, model, value, parameter) VALUES ('Kramer', 'VS-88', '2.5', 1), ('Kramer', 'VS-88', '900', 2), ('Extron', 'IN1608', '3', 1)");

                // The WHERE clause keeps one device's two rows. The third row shares parameter 1
                // but belongs to another device, so it is left out, and results follow insertion
                // order.
                var values = SoftDatabase.ReturnParameters(connection, "SELECT * FROM Devices WHERE manufacturer='Kramer' AND model='VS-88'");

                Assert.Equal(new[] { "Weight=2.5", "Price=900" }, values.Select(x => x.ParameterForeign + "=" + x.Value));
            }
        }
    }
}
