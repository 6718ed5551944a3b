/*
 * Holds an editable list of kit and quantity pairs for binding. The list starts empty and can be
 * edited through the insert, add, delete and remove methods, or replaced entirely from an Excel
 * workbook. Replacing Kits raises PropertyChanged, while edits to single items surface through the
 * ObservableCollection's own change events.
 */
using ElmeDor.Classes;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ElmeDor.Kits.VM
{
    class NewKitsVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<KitQuantity> kits = new ObservableCollection<KitQuantity>();

        public ObservableCollection<KitQuantity> Kits
        {
            get { return kits; }
            set { kits = value; OnPropertyChanged("Kits"); }
        }


        public NewKitsVM()
        {
            this.Kits = GetKits();
        }

        public void InsertItem(KitQuantity item, int index)
        {
            // The index must be between 0 and Count; ObservableCollection.Insert throws
            // ArgumentOutOfRangeException otherwise.
            this.Kits.Insert(index, item);
        }

        public void DeleteItem(int index)
        {
            // The index must be between 0 and Count - 1.
            this.Kits.RemoveAt(index);
        }

        public void AddItem(KitQuantity kq)
        {
            this.Kits.Add(kq);
        }

        public void RemoveItem(KitQuantity kq)
        {
            // Removes the first item equal to kq and does nothing if there is none.
            this.Kits.Remove(kq);
        }

        public void ImportItemsFromExcel(string file)
        {
            // The imported list replaces the current one, so items added earlier are dropped
            // rather than kept.
            this.Kits = GetExcelItems(file);
        }

        /// <summary>
        /// Returns a new, empty collection each time it is called.
        /// </summary>
        public static ObservableCollection<KitQuantity> GetKits()
        {
            ObservableCollection<KitQuantity> kits = new ObservableCollection<KitQuantity>();
            return kits;
        }

        /// <summary>
        /// Reads the worksheet named "Kits" and skips header row 1; a workbook without it has no
        /// kits. Column 1 is the kit and column 2 the quantity, both read as text. Rows that throw
        /// are skipped. Empty rows within the used range are still added, with empty strings.
        /// </summary>
        public static ObservableCollection<KitQuantity> GetExcelItems(string filePath)
        {
            ObservableCollection<KitQuantity> kits = new ObservableCollection<KitQuantity>();
            using SLDocument sl = new SLDocument(filePath);
            if (!sl.SelectWorksheet("Kits"))
                return kits;
            SLWorksheetStatistics stats = sl.GetWorksheetStatistics();
            // EndRowIndex is the last used row. For example, a header plus three data rows gives
            // EndRowIndex 4, so rows 2, 3 and 4 are read.
            for (int i = 2; i <= stats.EndRowIndex; i++)
            {
                try
                {
                    KitQuantity kq = new KitQuantity();
                    kq.Kit = sl.GetCellValueAsString(i, 1);
                    kq.Quantity = sl.GetCellValueAsString(i, 2);
                    kits.Add(kq);
                }
                catch (Exception)
                {
                }
            }
            return kits;
        }
    }
}
