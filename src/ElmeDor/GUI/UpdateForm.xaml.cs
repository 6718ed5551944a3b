/*
 * Tells the user that a new version is available, showing its number when one is given, and opens
 * the page behind its hyperlink in the system's default handler.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace ElmeDor.GUI
{
    /// <summary>
    /// Interaction logic for UpdateForm.xaml
    /// </summary>
    public partial class UpdateForm : Window
    {
        public UpdateForm()
        {
            InitializeComponent();
        }
        public UpdateForm(string versionNumber)
        {
            InitializeComponent();
            VersionLabel.Content = "New version " + versionNumber;
        }
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell open the address with its default program. Setting
            // Handled stops the hyperlink from also navigating on its own.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
