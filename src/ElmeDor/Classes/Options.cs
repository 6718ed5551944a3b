/*
 * Holds a named option with a comment for one manufacturer and model.
 */
namespace ElmeDor.Classes
{
    public class SoftOption
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Comment { get; set; }
    }
}
