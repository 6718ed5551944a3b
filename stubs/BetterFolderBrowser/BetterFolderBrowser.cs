// Replacement for BetterFolderBrowser (not served here): hands on to the Windows Forms FolderBrowserDialog.
using System.Windows.Forms;

namespace WK.Libraries.BetterFolderBrowserNS
{
    public class BetterFolderBrowser
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string RootFolder
        {
            set { dialog.SelectedPath = value; }
        }

        public string SelectedPath => dialog.SelectedPath;

        public string SelectedFolder => dialog.SelectedPath;

        public DialogResult ShowDialog() => dialog.ShowDialog();
    }
}
