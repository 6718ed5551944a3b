/*
 * Holds two manufacturer and model pairs as plain settable string properties.
 */
namespace ElmeDor.Classes
{
    public class Analog
    {
        public string Manufacturer1 { get; set; }
        public string Model1 { get; set; }
        public string Manufacturer2 { get; set; }
        public string Model2 { get; set; }
    }
}
