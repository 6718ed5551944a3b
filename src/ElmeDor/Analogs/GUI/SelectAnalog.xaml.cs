/*
 * Shows the analogs of a kit device or an Excel item. Both constructors share ShowAnalogs and
 * differ only in what each row carries back.
 */
using ElmeDor.Classes;
using ElmeDor.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.Analogs.GUI
{
    using Settings = ElmeDor.Properties.Settings;
    /// <summary>
    /// The analogs of one device: the other side of every pair that holds it, one AnalogSingleUC row each.
    /// AnalogSingleUC closes this window through Canvas, ScrollViewer, StackPanel, Grid.
    /// </summary>
    public partial class SelectAnalog : Window
    {
        public SelectAnalog(KitDevice kd)
        {
            InitializeComponent();
            ShowAnalogs(kd.Manufacturer, kd.Model, (manufacturer, model) => new AnalogSingleUC(manufacturer, model, kd));
        }

        public SelectAnalog(ExcelItem ei)
        {
            InitializeComponent();
            ShowAnalogs(ei.Manufacturer, ei.Model, (manufacturer, model) => new AnalogSingleUC(manufacturer, model, ei));
        }

        private void ShowAnalogs(string manufacturer, string model, Func<string, string, AnalogSingleUC> createRow)
        {
            DeviceTextBlock.Text = manufacturer + " " + model;
            // The pairs come from Parameters.sqlite3 in the folder saved in settings.
            List<Analog> pairs = SoftDatabase.ReturnAnalogs($@"Data Source={Settings.Default.PathToDatabases}\Parameters.sqlite3", "SELECT * FROM Analogs");
            // A pair counts from either side: stored as (A, B), it lists B when A is shown and A
            // when B is shown. Matching is exact and case-sensitive, and a pair stored twice gives
            // two rows.
            var analogs = pairs.Where(x => x.Manufacturer1 == manufacturer && x.Model1 == model).Select(x => new { Manufacturer = x.Manufacturer2, Model = x.Model2 })
                .Concat(pairs.Where(x => x.Manufacturer2 == manufacturer && x.Model2 == model).Select(x => new { Manufacturer = x.Manufacturer1, Model = x.Model1 }));
            foreach (var analog in analogs)
            {
                // Height is set before the row is added, so with n rows already present it becomes
                // (n+1)*40, matching the new row's top of n*40.
                MainCanvas.Height = (MainCanvas.Children.Count + 1) * 40;
                AnalogSingleUC row = createRow(analog.Manufacturer, analog.Model);
                MainCanvas.Children.Add(row);
                Canvas.SetLeft(row, 20);
                Canvas.SetTop(row, (MainCanvas.Children.Count - 1) * 40);
            }
        }
    }
}
