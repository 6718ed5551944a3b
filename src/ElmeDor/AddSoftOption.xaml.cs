/*
 * Shows a dialog that collects an option name and description, refusing any name already in the
 * list passed to the constructor. On acceptance it stores both texts and a success flag in static
 * fields, then closes. The caller reads the outcome afterwards through ReturnResult, ReturnOptName
 * and ReturnOptDescr.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor
{
    /// <summary>
    /// Логика взаимодействия для AddSoftOption.xaml
    /// </summary>
    public partial class AddSoftOption : Window
    {
        private static bool _result = false;
        private static List<string> _currentList = new List<string>();

        public AddSoftOption(List<string> currentList)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            // The flag is static and shared, so it is reset on every construction; otherwise a
            // window closed without pressing the add button could report an earlier dialog's
            // success.
            _result = false;
            _currentList = currentList;
        }

        private static string _optName;
        private static string _optDescr;

        private void AddOptionBTN_Click(object sender, RoutedEventArgs e)
        {
            // List.Contains compares exactly and is case-sensitive; on a match the window stays
            // open so another name can be typed.
            if (_currentList.Contains(OptName_TextBox.Text))
            {
                MessageBox.Show("Option already exists", "Information", MessageBoxButton.OK);
            }
            else
            {
                _optName = OptName_TextBox.Text;
                _optDescr = OptDescr_TextBox.Text;
                _result = true;
                this.Close();
            }
        }

        public string ReturnOptName()
        {
            return _optName;
        }

        public string ReturnOptDescr()
        {
            return _optDescr;
        }

        public bool ReturnResult()
        {
            return _result;
        }
    }
}
