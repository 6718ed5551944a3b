using System.ComponentModel;

namespace ElmeDor.GUI
{
    /// <summary>
    /// One row of the ManufacturerAliases table. UseAsDefaultExport tells the grid when it changes, since
    /// checking one alias unchecks the others of its database in memory.
    /// </summary>
    public class ManufacturerAlias : INotifyPropertyChanged
    {
        private bool useAsDefaultExport;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name1 { get; set; }
        public string Name2 { get; set; }

        public bool UseAsDefaultExport
        {
            get { return useAsDefaultExport; }
            set
            {
                if (useAsDefaultExport != value)
                {
                    useAsDefaultExport = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UseAsDefaultExport)));
                }
            }
        }
    }
}
