/*
 * Pairs a manufacturer with a model, both set by the constructor and still publicly settable
 * afterwards.
 */
namespace ElmeDor.Classes
{
    public class CopiedDevice
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }

        public CopiedDevice(string manufacturer, string model)
        {
            Manufacturer = manufacturer;
            Model = model;
        }
    }
}
