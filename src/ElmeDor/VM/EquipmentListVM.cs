/*
 * Holds an editable, observable list of equipment rows (manufacturer, model, quantity) that can be
 * bound to, and fills it from the "Equipment List" worksheet of a spreadsheet file. Import
 * replaces the whole collection and raises a property change. Add, insert and delete edit the
 * current collection in place, which raises the collection's own change events instead.
 */
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ElmeDor.VM
{
    /// <summary>
    /// One spreadsheet row; all three fields keep the cell text as read, so Quantity is never
    /// parsed as a number.
    /// </summary>
    public class ExcelItem
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Quantity { get; set; }
    }
    public class EquipmentListVM : INotifyPropertyChanged
    {
        #region Event Handling
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling member's name when it is omitted; the null
        /// check skips raising the event when nothing is subscribed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        private ObservableCollection<ExcelItem> excelItems = new ObservableCollection<ExcelItem>();
        public ObservableCollection<ExcelItem> ExcelItems
        {
            get
            {
                return excelItems;
            }
            set
            {
                excelItems = value;
                OnPropertyChanged("ExcelItems");
            }
        }
        public EquipmentListVM()
        {
            ExcelItems = new ObservableCollection<ExcelItem>();
        }
        public void ImportItemsFromExcel(string file)
        {
            // Assigning through the setter replaces the collection object, so bindings pick up the
            // imported list through the ExcelItems property change rather than through collection
            // events.
            ExcelItems = GetExcelItems(file);
        }
        public void AddEquipmentItem(ExcelItem item)
        {
            ExcelItems.Add(item);
        }
        public void InsertEquipmentItem(ExcelItem item, int index)
        {
            ExcelItems.Insert(index, item);
        }
        public void DeleteEquipmentItem(int index)
        {
            ExcelItems.RemoveAt(index);
        }
        public void DeleteEquipmentItem(ExcelItem item)
        {
            ExcelItems.Remove(item);
        }

        public static ObservableCollection<ExcelItem> GetExcelItems(string filePath)
        {
            ObservableCollection<ExcelItem> items = new ObservableCollection<ExcelItem>();
            using SLDocument slDocument = new SLDocument(filePath);
            slDocument.SelectWorksheet("Equipment List");
            SLWorksheetStatistics slWorksheetStatistics = slDocument.GetWorksheetStatistics();

            // Row 1 is skipped as a header, and reading stops at the first row whose third column
            // is empty. With rows 2 to 4 filled and a blank quantity in row 5, three items are
            // returned even if later rows hold data. A row that throws while being read is skipped
            // without ending the loop.
            for (int i = 2; i <= slWorksheetStatistics.EndRowIndex; i++)
            {
                try
                {
                    ExcelItem item = new ExcelItem();
                    item.Manufacturer = slDocument.GetCellValueAsString(i, 1);
                    item.Model = slDocument.GetCellValueAsString(i, 2);
                    item.Quantity = slDocument.GetCellValueAsString(i, 3);
                    if (item.Quantity == "")
                    {
                        break;
                    }
                    items.Add(item);
                }
                catch (Exception)
                {
                }
            }
            return items;
        }
    }
}
