namespace ZenvaVan
{
    /// <summary>
    /// Класс для списка основных устройств
    /// </summary>
    public class Item
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Производитель
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// Таблица
        /// </summary>
        public string Table { get; set; }
        /// <summary>
        /// Модель
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// The model alone is shown wherever the item is displayed as text, so two items with the
        /// same model from different manufacturers look identical; a null model gives a null
        /// string.
        /// </summary>
        public override string ToString()
        {
            return this.Model;
        }
    }
}
