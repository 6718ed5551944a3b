/*
 * Lists the .xml databases of one service's remote folder as checkboxes and returns the names the
 * user ticks; subclasses only fix the service and folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.API
{
    /// <summary>
    /// The database files of a remote folder, to tick the ones to download. This one lists Yandex Disk's "/Paid".
    /// </summary>
    public partial class SelectDatabaseToDownload : Window
    {
        public SelectDatabaseToDownload() : this("YANDEX", "/Paid")
        {
        }

        protected SelectDatabaseToDownload(string service, string remoteFolder)
        {
            InitializeComponent();
            // The listing is fetched synchronously while the window is built, so a failing listing
            // makes the constructor throw and no window opens.
            DatabasesListBox.ItemsSource = CloudStorage.ListDatabases(service, remoteFolder).Select(x => new CheckBox { Content = x }).ToList();
        }

        public List<string> ReturnSelectedDatabases()
        {
            // Names come back in listing order; a box whose IsChecked is false or null is skipped.
            return DatabasesListBox.Items.Cast<CheckBox>().Where(x => x.IsChecked == true).Select(x => x.Content.ToString()).ToList();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return the value.
            DialogResult = true;
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }

    public class SelectDatabaseToDownloadDropbox : SelectDatabaseToDownload
    {
        public SelectDatabaseToDownloadDropbox() : base("DROPBOX", "/Paid")
        {
        }
    }

    public class SelectDatabaseToDownloadNextcloud : SelectDatabaseToDownload
    {
        public SelectDatabaseToDownloadNextcloud() : this(false)
        {
        }

        /// <param name="initial">true: the free "/Initial" set, else "/Paid".</param>
        public SelectDatabaseToDownloadNextcloud(bool initial) : base("NEXTCLOUD", initial ? "/Initial" : "/Paid")
        {
        }
    }
}
