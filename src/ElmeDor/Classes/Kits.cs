/*
 * Plain records for kits: a titled, versioned kit, a quantity per kit, and device and extra-item
 * lines that point to a kit through KitID. Every field, including quantities and IDs, is a string.
 */
namespace ElmeDor.Classes
{
    public class Kit
    {
        public string ID { get; set; }
        public string KitTitle { get; set; }
        public string KitVersion { get; set; }
    }

    public class KitQuantity
    {
        public string ID { get; set; }
        public string Kit { get; set; }
        public string Quantity { get; set; }
    }

    public class KitDevice
    {
        public string ID { get; set; }
        public string KitID { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Quantity { get; set; }
    }

    public class KitAdditional
    {
        public string ID { get; set; }
        public string KitID { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
    }
}
