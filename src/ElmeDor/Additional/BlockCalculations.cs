using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace ElmeDor.Additional
{
    /// <summary>
    /// The stored INs/OUTs text: entries joined by '\', each "layer:count_type(description", where layer is the
    /// code of Layers.GetLayers(); "No" means none.
    /// </summary>
    public static class BlockCalculations
    {
        /// <summary>
        /// Reads the stored text into rows, one a position 30 apart. With layers given, only rows of those layers.
        /// </summary>
        public static List<Connector> GetConnectors(string insOrOuts, List<string> layers)
        {
            List<Connector> result = new List<Connector>();
            if (string.IsNullOrEmpty(insOrOuts) || insOrOuts == "No")
            {
                return result;
            }
            Dictionary<string, string> names = Layers.Layers.GetLayers().GroupBy(x => x.Value).ToDictionary(x => x.Key, x => x.First().Key);
            foreach (string entry in insOrOuts.Split('\\'))
            {
                int colon = entry.IndexOf(':');
                int underscore = entry.IndexOf('_', colon + 1);
                int bracket = entry.IndexOf('(', underscore + 1);
                string code = entry.Substring(0, colon);
                Connector connector = new Connector
                {
                    Layer = names.TryGetValue(code, out string name) ? name : code,
                    Quantity = entry.Substring(colon + 1, underscore - colon - 1),
                    ConnectorInfo = entry.Substring(underscore + 1, bracket - underscore - 1),
                    Description = entry.Substring(bracket + 1),
                    Visible = true,
                    Index = result.Count,
                    ConnectorY = result.Count * 30
                };
                connector.IsEmpty = connector.Layer == "Analog Audio" && connector.Quantity == "1" && connector.ConnectorInfo == "SPACE" && connector.Description == "SPACE";
                if (IsOfLayers(connector, layers))
                {
                    result.Add(connector);
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the row is of one of the given layers; no layers given means all.
        /// </summary>
        internal static bool IsOfLayers(Connector connector, List<string> layers)
        {
            return layers.Count == 0 || layers.Contains(connector.Layer);
        }

        /// <summary>
        /// Writes the rows back as stored text; rows switched off are left out, and no rows give "No".
        /// </summary>
        public static string GetConnectorsStringFromList(List<Connector> connectors)
        {
            Dictionary<string, string> codes = Layers.Layers.GetLayers();
            List<string> entries = connectors.Where(x => x.Visible)
                .Select(x => (codes.TryGetValue(x.Layer, out string code) ? code : x.Layer) + ":" + x.Quantity + "_" + x.ConnectorInfo + "(" + x.Description)
                .ToList();
            return entries.Count == 0 ? "No" : string.Join("\\", entries);
        }
    }

    public static class CanvasClass
    {
        /// <summary>
        /// Draws the device's block from its rows (of the given layers only, when any are given).
        /// </summary>
        public static void CanvasDraw(Device device, List<Connector> ins, List<Connector> outs, Canvas canvas, List<string> layers)
        {
            new ZenvaVan.CanvasDraw(DrawnText(ins, layers), DrawnText(outs, layers),
                canvas, device.Sysname, device.Manufacturer, device.Model, device.Power.ToString());
        }

        /// <summary>
        /// The text the block is drawn from: a quantity range "a-b" is drawn as its b-a+1 pins.
        /// </summary>
        private static string DrawnText(List<Connector> connectors, List<string> layers)
        {
            return BlockCalculations.GetConnectorsStringFromList(connectors.Where(x => BlockCalculations.IsOfLayers(x, layers))
                .Select(x => new Connector { Layer = x.Layer, Quantity = PinCount(x.Quantity), ConnectorInfo = x.ConnectorInfo, Description = x.Description, Visible = x.Visible })
                .ToList());
        }

        private static string PinCount(string quantity)
        {
            string[] range = quantity.Split('-');
            return range.Length == 2 ? (int.Parse(range[1]) - int.Parse(range[0]) + 1).ToString() : quantity;
        }
    }
}
