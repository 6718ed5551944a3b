/*
 * Tests the device editing code. One part covers how BlockCalculations parses connector text into
 * Connector rows and writes it back. The other covers how SQLiteMethods stores devices and hard
 * options in a manufacturer database that ManufacturerDatabase.Create builds in a temporary
 * folder. Connector text is a list of entries of the form code:quantity_connector(description,
 * separated by single backslashes; rows marked not visible are left out when the text is written
 * back. The database tests write a Device or HardOption, read it back by a model or option name
 * given in other letter case, and compare the stored fields.
 */
using System.Collections.Generic;
using System.Linq;
using ElmeDor;
using ElmeDor.Additional;
using ElmeDor.SQLite;
using Xunit;

namespace ElmeDor.Tests
{
    public class DeviceEditTests
    {
        [Fact]
        public void ConnectorTextIsReadIntoRowsAndWrittenBackTheSame()
        {
            // "\\" is one backslash, so the text has three entries. The first,
            // "VideoD:2_HDMI(Input", reads as code VideoD, quantity 2, connector HDMI and
            // description Input. The last entry's description is a single space.
            const string stored = "VideoD:2_HDMI(Input\\AudioA:1_SPACE(SPACE\\CTRL:1_RS-232( ";

            List<Connector> rows = BlockCalculations.GetConnectors(stored, new List<string>());

            Assert.Equal(new[] { "Digital Video", "Analog Audio", "Control" }, rows.Select(x => x.Layer));
            Assert.Equal(new[] { "2", "HDMI", "Input" }, new[] { rows[0].Quantity, rows[0].ConnectorInfo, rows[0].Description });
            // The entry with connector SPACE and description SPACE is the one marked empty.
            Assert.Equal(new[] { false, true, false }, rows.Select(x => x.IsEmpty));
            // Rows are placed 30 apart in list order, so the empty second row still takes position
            // 30 and the third row lands at 60.
            Assert.Equal(new[] { 0.0, 30, 60 }, rows.Select(x => x.ConnectorY));
            // The written text must match the stored text exactly, including the trailing space
            // after the last "(".
            Assert.Equal(stored, BlockCalculations.GetConnectorsStringFromList(rows));
        }

        [Fact]
        public void SwitchedOffRowsAreLeftOutAndNoRowsAreNo()
        {
            List<Connector> rows = BlockCalculations.GetConnectors("VideoD:2_HDMI(Input\\LAN:1_RJ45(Network", new List<string>());
            // Hiding the first row must leave only the LAN entry, with no leading backslash.
            rows[0].Visible = false;

            Assert.Equal("LAN:1_RJ45(Network", BlockCalculations.GetConnectorsStringFromList(rows));
            rows[1].Visible = false;
            // With every row hidden, the writer returns "No". Parsing "No" then gives an empty
            // list, so the two calls agree on "no connectors".
            Assert.Equal("No", BlockCalculations.GetConnectorsStringFromList(rows));
            Assert.Empty(BlockCalculations.GetConnectors("No", new List<string>()));
        }

        [Fact]
        public void ADeviceWrittenIntoATableIsReadBackAndMovedToAnother()
        {
            using (TestFolder folder = new TestFolder())
            {
                // The returned connection string is the one used for reads of Full_Table. The two
                // names after the manufacturer are the tables the device is moved between.
                string connection = ManufacturerDatabase.Create(folder.Path, "Kramer", "Switchers", "Scalers");
                Device device = new Device
                {
                    Manufacturer = "Kramer", Model = "VS-88", Sysname = "SW", Comment = "Matrix", INs = "VideoD:8_HDMI(In",
                    OUTs = "VideoD:8_HDMI(Out", Width = "19", Height = "2", Depth = "30", Power = 45.5
                };

                SQLiteMethods.InsertDeviceToTable(folder.Path, "Kramer", "Switchers", device);
                // The model is looked up as "vs-88", so the lookup must ignore letter case.
                Device read = SQLiteMethods.GetDeviceInfo("Kramer", "Full_Table", "Kramer", "vs-88", connection);

                // SoftOptions and HardOptions are never set on the device, so "No" is their
                // default. User comes back as "Yes".
                Assert.Equal(new[] { "Kramer", "VS-88", "SW", "Matrix", "VideoD:8_HDMI(In", "VideoD:8_HDMI(Out", "No", "No", "Yes" },
                    new[] { read.Manufacturer, read.Model, read.Sysname, read.Comment, read.INs, read.OUTs, read.SoftOptions, read.HardOptions, read.User });
                Assert.Equal(45.5, read.Power);

                SQLiteMethods.RemoveDeviceFromTable(folder.Path, "Kramer", "Switchers", read.Model);
                SQLiteMethods.InsertDeviceToTable(folder.Path, "Kramer", "Scalers", read);

                Assert.False(SQLiteMethods.CheckIfDeviceExistsInTable(folder.Path, "Kramer", "Switchers", "VS-88"));
                Assert.True(SQLiteMethods.CheckIfDeviceExistsInTable(folder.Path, "Kramer", "Scalers", "VS-88"));
                // After removing the device from one table and inserting it into the other,
                // Full_Table must hold exactly one row, not a leftover plus the new one.
                Assert.Single(SQLiteMethods.ReturnList(connection, "SELECT Model FROM Full_Table", "Model"));
            }
        }

        [Fact]
        public void AQuestionMarkOrAnEmptyColumnLeavesTheOtherFieldsInPlace()
        {
            using (TestFolder folder = new TestFolder())
            {
                string connection = ManufacturerDatabase.Create(folder.Path, "Kramer", "Switchers");
                Device device = new Device { Manufacturer = "Kramer", Model = "VS-88", Comment = "Matrix? 8x8", INs = "No", OUTs = "No", Width = "19", Power = 45.5 };

                // The two extra arguments set the soft and hard option flags, which come back as
                // "Yes" and "No".
                SQLiteMethods.InsertDeviceToTable(folder.Path, "Kramer", "Switchers", device, "Yes", "No");
                Device read = SQLiteMethods.GetDeviceInfo("Kramer", "Full_Table", "Kramer", "VS-88", connection);

                // Sysname and Height are never set and read back as "". Width still reads "19" and
                // the comment keeps its "?", so no field has moved into another column.
                Assert.Equal(new[] { "", "Matrix? 8x8", "19", "", "Yes", "No", "Yes" }, new[] { read.Sysname, read.Comment, read.Width, read.Height, read.SoftOptions, read.HardOptions, read.User });
                Assert.Equal(45.5, read.Power);
            }
        }

        [Fact]
        public void AHardOptionIsCopiedToAnotherModel()
        {
            using (TestFolder folder = new TestFolder())
            {
                string connection = ManufacturerDatabase.Create(folder.Path, "Extron");
                SQLiteMethods.CreateHardOption(connection, new HardOption { Manufacturer = "Extron", Model = "IN1608", OptName = "Card A", Comment = "Input card", INs = "VideoD:4_HDMI(In", OUTs = "No", Power = "5" });

                // The option name is looked up as "card a" and must match "Card A" regardless of
                // letter case.
                HardOption option = SQLiteMethods.GetHardOption("Extron", "card a", connection, true);
                option.Model = "IN1808";
                // Only the model changes, so this call must add a second option row for IN1808
                // with the same fields.
                SQLiteMethods.CreateHardOption(connection, option);

                List<HardOption> copies = SQLiteMethods.GetHardOptions(connection, "SELECT * FROM Options_Hard WHERE Model = 'IN1808'");
                HardOption copy = Assert.Single(copies);
                // The copy must carry every field of the original except the model.
                Assert.Equal(new[] { "Card A", "Input card", "VideoD:4_HDMI(In", "No", "5" }, new[] { copy.OptName, copy.Comment, copy.INs, copy.OUTs, copy.Power });
            }
        }
    }
}
