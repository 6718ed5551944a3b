/*
 * Holds one hardware option of a manufacturer's model, with its INs, OUTs and Power kept as text.
 */
namespace ElmeDor.Additional
{
    public class HardOption
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Comment { get; set; }
        public string INs { get; set; }
        public string OUTs { get; set; }
        public string Power { get; set; }
    }
}
