/*
 * Copies database files picked by the user into the bases folder, then reloads the main window's
 * database list. The constructor runs the file dialog, builds the copy list and starts a
 * BackgroundWorker. CopyDatabases then copies the files on a worker thread. It uses the UI
 * dispatcher to open the progress window before copying and to refresh the main window after.
 */
using ZenvaVan;
using ElmeDor.GUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace ElmeDor
{
    internal class Merge
    {
        private static string _basesPath;
        private static string _pathToExternal;
        private static string _fileName;
        private static string _file;
        private static string _addressOfBases;
        private ProgressBarWindow pbw = null;
        private MainWindow _mw = null;
        private List<string> _toCopy = new List<string>();

        public Merge(MainWindow mw, string addressOfBases)
        {
            _basesPath = addressOfBases;
            _addressOfBases = addressOfBases;
            _mw = mw;

            List<string> selectedFiles = new List<string>();
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Filter = "AVCAD Databases (*.xml)|*.xml";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.Multiselect = true;
            // On cancel the constructor returns before the worker starts, so nothing is copied or
            // shown.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                _pathToExternal = openFileDialog1.FileName;
                _fileName = Path.GetFileNameWithoutExtension(_pathToExternal);
                selectedFiles = openFileDialog1.FileNames.ToList();
            }
            else return;

            var exist = Directory.GetFiles(addressOfBases, "*.xml").ToList();
            // Except compares whole path strings and drops duplicates, so only files picked from
            // inside the bases folder itself are skipped; D:\new\Road.xml is still copied when
            // <bases>\Road.xml exists.
            _toCopy = selectedFiles.Except(exist).ToList();
            ShowProgress();
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbw.UpdateProgress(e.ProgressPercentage);
        }

        private void ShowProgress()
        {
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.DoWork += CopyDatabases;
                worker.ProgressChanged += worker_ProgressChanged;
                worker.RunWorkerAsync();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "ERROR"); }
        }
        private void CopyDatabases(object sender, DoWorkEventArgs e)
        {
            // Invoke waits until the window exists, so pbw is set before the first ReportProgress
            // reaches worker_ProgressChanged.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                pbw = new ProgressBarWindow(_toCopy.Count);
                pbw.Show();
            });

            var counter = 0;
            // Progress is a count of files done, not a percentage: three files report 1, 2 and 3,
            // matching the window's total of 3, and a failed copy still counts.
            foreach (var item in _toCopy)
            {
                var name = Path.GetFileNameWithoutExtension(item);
                // Overwrites any file of the same name. For example, "C:\in\Acme.xml" is copied to
                // "<bases>\Acme.xml". A file that can't be copied is reported and the rest go on.
                try { File.Copy(item, _addressOfBases + string.Format(@"\{0}", name + ".xml"), true); }
                catch (Exception ex) { MessageBox.Show(ex.Message, "ERROR"); }

                (sender as BackgroundWorker).ReportProgress(counter + 1);
                counter++;
            }

            // Lists every .xml file now in the folder, not only the copied ones, and resets the
            // selection to the first entry.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                string[] fileEntries = Directory.GetFiles(_addressOfBases, "*.xml");

                _mw.Listbox_Base.Items.Clear();
                _mw.Block_Canvas.Children.Clear();
                foreach (string file in fileEntries)
                {
                    _mw.Listbox_Base.Items.Add(Path.GetFileNameWithoutExtension(file));
                }
                _mw.Listbox_Base.SelectedIndex = 0;

                MessageBox.Show("Databases were imported", "Information", MessageBoxButtons.OK);
            });

        }


    }
}
