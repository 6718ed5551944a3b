namespace ElmeDor.Additional
{
    /// <summary>
    /// One device of a manufacturer database, as SQLiteMethods.GetDeviceInfo reads it from Full_Table.
    /// </summary>
    public class Device
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Sysname { get; set; }
        public string Comment { get; set; }
        public string INs { get; set; }
        public string OUTs { get; set; }
        public double Power { get; set; }
        public string SoftOptions { get; set; }
        public string HardOptions { get; set; }
        public string BlockForm { get; set; }
        public string FullName { get; set; }
        public string BlockName { get; set; }
        public string User { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Depth { get; set; }
    }

    /// <summary>
    /// One connector row: Layer is the display name of Layers.GetLayers(), ConnectorInfo the connector type.
    /// </summary>
    public class Connector
    {
        public string Layer { get; set; }
        public string Quantity { get; set; }
        public string ConnectorInfo { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }
        public bool IsEmpty { get; set; }
        public int Index { get; set; }
        public double ConnectorY { get; set; }
    }

    public static class StaticProperties
    {
        public static string VersionNumber = "1.0.0";

        /// <summary>The prefix of the window titles.</summary>
        public static string Version = "Database Manager " + VersionNumber + "   ";

        /// <summary>Set while connector rows are rebuilt, so that the block is not redrawn for each row.</summary>
        public static bool GlobalCanvasChange { get; set; }
    }
}
