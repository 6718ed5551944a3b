/*
 * View model that exposes every kit, or the kits matching a search text, as an observable
 * collection for binding. Each load reads Parameters.sqlite3 in the configured folder and copies
 * ID, title and version into fresh Kit objects. It then replaces KitsItems as a whole, so the
 * setter raises PropertyChanged and bound views pick up the new list.
 */
using ElmeDor.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ElmeDor.Kits.VM
{
    class KitsVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When prop is omitted, CallerMemberName fills it with the calling member's name; the
        /// KitsItems setter passes its name explicitly.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<Kit> kitsItems = new ObservableCollection<Kit>();

        public ObservableCollection<Kit> KitsItems
        {
            get { return kitsItems; }
            // This fires only when the whole collection is replaced. Adding or removing items
            // raises the collection's own change events instead.
            set { kitsItems = value; OnPropertyChanged("KitsItems"); }
        }


        public KitsVM()
        {
            // Construction queries the database at once, so each new KitsVM, such as the one
            // CreateKit makes for its duplicate check, reads the whole table.
            KitsItems = GetKits();
        }

        public void KitsVMUpdate()
        {
            KitsItems = GetKits();
        }

        public void KitsVMUpdate(string pattern)
        {
            KitsItems = GetKits(pattern);
        }

        public static ObservableCollection<Kit> GetKits()
        {
            ObservableCollection<Kit> result = new ObservableCollection<Kit>();
            string addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;
            List<Kit> kits = SoftDatabase.ReturnKits("Data Source=" + addressOfBases + "\\Parameters.sqlite3", "SELECT * FROM Kits");
            foreach (Kit kit in kits)
            {
                // The copies carry only ID, title and version; any other property of the loaded
                // Kit stays at its default.
                Kit copy = new Kit();
                copy.ID = kit.ID;
                copy.KitTitle = kit.KitTitle;
                copy.KitVersion = kit.KitVersion;
                
                result.Add(copy);
            }
            return result;
        }

        public static ObservableCollection<Kit> GetKits(string pattern)
        {
            ObservableCollection<Kit> result = new ObservableCollection<Kit>();
            string addressOfBases = ElmeDor.Properties.Settings.Default.PathToDatabases;
            // A null pattern becomes empty, giving LIKE '%%', which matches every row whose title
            // or version is not null. Quotes are doubled as in the inserts. A % or _ in the
            // pattern still acts as a LIKE wildcard.
            string safePattern = (pattern ?? "").Replace("'", "''");
            List<Kit> kits = SoftDatabase.ReturnKits("Data Source=" + addressOfBases + "\\Parameters.sqlite3", $"SELECT * FROM Kits WHERE kit_title LIKE '%{safePattern}%' OR kit_version LIKE '%{safePattern}%'");
            foreach (Kit kit in kits)
            {
                Kit copy = new Kit();
                copy.ID = kit.ID;
                copy.KitTitle = kit.KitTitle;
                copy.KitVersion = kit.KitVersion;
                
                result.Add(copy);
            }
            return result;
        }
    }
}
