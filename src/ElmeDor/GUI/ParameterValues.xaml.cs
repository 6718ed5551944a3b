/*
 * Edits the value of every known parameter for one manufacturer and model, stored in
 * Parameters.sqlite3 under the given folder. The constructor creates the Devices table if it is
 * missing, loads that device's stored rows and all parameter names, and stacks one Value control
 * per name on the canvas, prefilled by FindValue. Submit reads each control back, resolves the
 * parameter id and any existing Devices row, and writes the value with REPLACE before closing.
 */
using ElmeDor.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for ParameterValues.xaml
    /// </summary>
    public partial class ParameterValues : Window
    {
        private string addressOfBases;
        private string manufacturer;
        private string model;

        public ParameterValues(string addressOfBases, string Manufacturer, string Model)
        {
            InitializeComponent();
            this.addressOfBases = addressOfBases;
            manufacturer = Manufacturer;
            model = Model;
            ManufacturerLabel.Content = Manufacturer + " " + Model;
            // Ensures Devices exists before it is queried on the next line, so a database holding
            // only the Parameters table does not fail the lookup.
            SoftDatabase.RunQuery("Data Source="+addressOfBases+ "\\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");
            List<ZenvaVan.Parameter> parameters = SoftDatabase.ReturnParameters("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT * FROM Devices WHERE manufacturer='{0}' AND model='{1}'", EscapeSql(Manufacturer), EscapeSql(Model)));
            List<string> baseParameters = SoftDatabase.ReturnList("Data Source="+addressOfBases + "\\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
            int i = 0;
            foreach(string parameter in baseParameters)
            {
                // Each row takes 30 units: the canvas grows by 30 and the control sits at i * 30,
                // so the third parameter (i = 2) is placed at top 60 after the canvas has grown by
                // 90.
                MainCanvas.Height += 30;
                Value value = new Value(parameter, FindValue(parameter, parameters));
                MainCanvas.Children.Add(value);
                Canvas.SetLeft(value, 20);
                Canvas.SetTop(value, i * 30);
                i++;
            }
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            for(int i = 0; i < MainCanvas.Children.Count; i++)
            {
                // The cast relies on every canvas child being a Value, which holds because the
                // constructor adds nothing else.
                Value value = (Value)MainCanvas.Children[i];
                string parameter = value.ParameterTextBlock.Text;
                string val = value.ValueTextBox.Text;

                // The file check runs per row; returning here keeps the window open, though rows
                // written on earlier iterations stay saved.
                if(!System.IO.File.Exists(addressOfBases + "\\Parameters.sqlite3") )
                {
                    MessageBox.Show("There is no parameters database");
                    return;
                }

                string parameterId = SoftDatabase.ReturnValue("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", EscapeSql(parameter)));
                string deviceId = SoftDatabase.ReturnValue("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("SELECT ID FROM Devices WHERE manufacturer='{0}' and model='{1}' and parameter={2}", EscapeSql(manufacturer), EscapeSql(model), EscapeSql(parameterId)));

                // An empty id means no row yet, so the insert omits id and the autoincrement key
                // assigns one; otherwise passing the existing id makes REPLACE overwrite that row
                // instead of adding a second.
                if (deviceId == "")
                {
                    SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}' )", EscapeSql(manufacturer), EscapeSql(model), EscapeSql(val), EscapeSql(parameterId)));
                }
                else
                {
                    SoftDatabase.RunQuery("Data Source=" + addressOfBases + "\\Parameters.sqlite3", string.Format("REPLACE INTO Devices(id, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}')", EscapeSql(deviceId), EscapeSql(manufacturer), EscapeSql(model), EscapeSql(val), EscapeSql(parameterId)));
                }
            }

            Close();
        }

        /// <summary>
        /// Takes the value from the first stored row whose ParameterForeign matches the parameter
        /// name; later matches are ignored, and with none the value is "0".
        /// </summary>
        private string FindValue(string parameter, List<ZenvaVan.Parameter> parameters)
        {
            string result = "0";

            ZenvaVan.Parameter stored = null;

            if (parameters.Count > 0)
            {
                List<ZenvaVan.Parameter> found = parameters.Where(x => x.ParameterForeign == parameter).ToList();

                if(found.Count > 0)
                {
                    stored = found.First();
                }
            }

            if(stored != null) 
            {
                // A stored row's Value replaces the "0" default.
                result = stored.Value;
            }

            return result;
        }

        /// <summary>
        /// Same quote doubling as the other windows: a'b becomes a''b, and null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
