/*
 * Window that shows the given copied devices in a data grid bound straight to the passed list and
 * closes when the submit button is clicked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElmeDor.Classes;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for CopiedDevices.xaml
    /// </summary>
    public partial class CopiedDevices : Window
    {
        public CopiedDevices(List<CopiedDevice> copiedDevices)
        {
            InitializeComponent();

            CopiedDevicesDataGrid.ItemsSource = copiedDevices;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
