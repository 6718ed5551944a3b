using ElmeDor.Classes;
using ElmeDor.Merging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace ElmeDor.API
{
    /// <summary>
    /// A window that does its work once shown, a line a file in its log, and closes with DialogResult true when done.
    /// When a file failed, it stays open until the user closes it, still with DialogResult true.
    /// </summary>
    public partial class DatabaseLog : Window
    {
        /// <summary>Set by each kind of log: the work, given the way to write a line.</summary>
        protected Func<Action<string>, Task> Work;

        /// <summary>Set by the work when a file failed.</summary>
        protected bool Failed;

        protected DatabaseLog(string title)
        {
            InitializeComponent();
            Title = title;
            Loaded += async (s, e) =>
            {
                try
                {
                    await Work(line => LogTextBox.AppendText(line + Environment.NewLine));
                    if (Failed)
                    {
                        Closing += (sender, args) => DialogResult = true;
                    }
                    else
                    {
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    LogTextBox.AppendText(ex.Message + Environment.NewLine);
                }
            };
        }

        /// <summary>Downloads each chosen file of remoteFolder into tempFolder.</summary>
        protected DatabaseLog(string service, string tempFolder, string remoteFolder, List<string> selected) : this("Download")
        {
            Work = async log =>
            {
                foreach (string name in selected)
                {
                    try
                    {
                        await Task.Run(() => CloudStorage.DownloadAsync(service, remoteFolder, name, tempFolder));
                        log(name + ": downloaded");
                    }
                    catch (Exception ex)
                    {
                        Failed = true;
                        log(name + ": " + ex.Message);
                    }
                }
            };
        }
    }

    public class NextcloudLogPaid : DatabaseLog
    {
        public NextcloudLogPaid(string tempFolder, string remoteFolder, List<string> selected) : base("NEXTCLOUD", tempFolder, remoteFolder, selected)
        {
        }
    }

    public class YandexLogPaid : DatabaseLog
    {
        public YandexLogPaid(string tempFolder, string remoteFolder, List<string> selected) : base("YANDEX", tempFolder, remoteFolder, selected)
        {
        }
    }

    public class DropboxLogPaid : DatabaseLog
    {
        public DropboxLogPaid(string tempFolder, string remoteFolder, List<string> selected) : base("DROPBOX", tempFolder, remoteFolder, selected)
        {
        }
    }

    /// <summary>
    /// Merges each downloaded database into the database folder, under the local file's name where one differs only in case.
    /// </summary>
    public class MergeDatabaseLog : DatabaseLog
    {
        private readonly List<CopiedDevice> _copied = new List<CopiedDevice>();

        public MergeDatabaseLog(List<string> tempFiles, string tempFolder, string[] localFiles, string addressOfBases) : base("Merge")
        {
            Work = async log =>
            {
                foreach (string tempFile in tempFiles)
                {
                    string name = Path.GetFileNameWithoutExtension(tempFile);
                    string fileName = localFiles.Select(x => Path.GetFileNameWithoutExtension(x)).FirstOrDefault(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase)) ?? name;
                    try
                    {
                        MergeDatabases merge = new MergeDatabases(tempFile, fileName, addressOfBases, true);
                        _copied.AddRange(merge.ReturnList());
                        log(fileName + ": merged");
                    }
                    catch (Exception ex)
                    {
                        Failed = true;
                        log(fileName + ": " + ex.Message);
                    }
                    await Dispatcher.Yield(DispatcherPriority.Background);
                }
            };
        }

        public List<CopiedDevice> ReturnCopiedDevices()
        {
            return _copied;
        }
    }
}
