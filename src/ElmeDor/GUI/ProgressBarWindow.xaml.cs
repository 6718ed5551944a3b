/*
 * Shows a progress bar whose maximum is the number of databases to process, and closes itself when
 * the reported value reaches that number.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        int _value = 0;
        public ProgressBarWindow(int databasesCounter)
        {
            InitializeComponent();
            _value = databasesCounter;
            pbLoad.Maximum = databasesCounter;
        }
        /// <summary>
        /// Closes only on an exact match. With 5 databases, values 1 to 4 just move the bar, 5
        /// closes the window, and a value past 5 never closes it.
        /// </summary>
        public void UpdateProgress(int percentage)
        {
            pbLoad.Value = percentage;
            if (percentage == _value) { Close(); }
        }
    }
}
