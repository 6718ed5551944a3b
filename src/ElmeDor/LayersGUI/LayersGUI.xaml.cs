/*
 * Window for editing the custom layer list kept in the shared Layers.txt. It draws one LayerRow
 * for each non-empty distinct line, stacking rows 30 units apart and growing the canvas to fit. OK
 * writes back the text of every row that is still enabled and non-empty, then redraws the rows
 * from the file. Save copies the file to a chosen place, and Load merges another file's new lines
 * into it. Each action rebuilds the canvas from the file, so the file, not the canvas, holds the
 * state.
 */
using ElmeDor.Classes;
using ElmeDor.GUI;
using ElmeDor.Layers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;

namespace ElmeDor.LayersGUI
{
    /// <summary>
    /// Interaction logic for LayersGUI.xaml
    /// </summary>
    public partial class LayersGUI : Window
    {
        /// <summary>
        /// This is the same path as Layers._layersPath; the two copies must stay in step.
        /// </summary>
        public string _layersPath = "C:\\Users\\Public\\SharedLibrary\\Settings\\Layers.txt";
        public string _layersFolderPath = "C:\\Users\\Public\\SharedLibrary\\Settings\\";


        public LayersGUI()
        {
            InitializeComponent();
            if (!Directory.Exists(_layersFolderPath)) Directory.CreateDirectory(_layersFolderPath);
            if (!File.Exists(_layersPath))
            {
                File.Create(_layersPath).Close();
            }
            // The base of 30 plus 30 per row leaves one row's height of room below the last row.
            MainCanvas.Height = 30;
            string[] text = File.ReadAllLines(_layersPath);
            // Distinct shows repeated names, as appended by Layers.CreateLayer, only once.
            List<string> list = text.Distinct().ToList();
            int count = 0;
            for (int i = 0; i < list.Count(); i++)
            {

                if (!string.IsNullOrEmpty(list[i]))
                {
                    MainCanvas.Height += 30;
                    LayerRow layerRow = new Layers.LayerRow(list[i]);
                    // Uid is the index in the distinct list and still counts skipped blank lines,
                    // so it may differ from the row's place on screen.
                    layerRow.Uid = i.ToString();
                    MainCanvas.Children.Add(layerRow);
                    Canvas.SetLeft(layerRow, 20);
                    // Rows are placed by count rather than i, so skipped blank lines leave no
                    // gaps.
                    Canvas.SetTop(layerRow, count * 30);
                    count++;
                }
                
            }
        }

        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            AddUCtoCanvas(MainCanvas);
        }

        /// <summary>
        /// A new row goes into the next slot by child count; with three rows already present it is
        /// placed at top 90. This assumes every child of the canvas is a LayerRow taking one slot.
        /// </summary>
        public static void AddUCtoCanvas(Canvas canvas)
        {
            canvas.Height += 30;

            LayerRow layerRow = new Layers.LayerRow(string.Empty);
            canvas.Children.Add(layerRow);
            Canvas.SetLeft(layerRow, 20);
            Canvas.SetTop(layerRow, (canvas.Children.Count - 1) * 30);
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            List<string> layers = new List<string>();
            foreach (object uc in MainCanvas.Children)
            {
                if (uc is LayerRow)
                {
                    // An exact match with the 0.50 that LayerRow sets when its toggle is
                    // unchecked.
                    if ((uc as LayerRow).Opacity == 0.50) continue;
                    if (!string.IsNullOrEmpty((uc as LayerRow).LayerRowTextBox.Text))
                    {
                        layers.Add((uc as LayerRow).LayerRowTextBox.Text);
                    }
                }
            }
            // The file is deleted and written again from the collected list, so disabled and empty
            // rows are dropped from it.
            File.Delete(_layersPath);
            if (!File.Exists(_layersPath))
            {
                File.Create(_layersPath).Close();
                File.WriteAllLines(_layersPath, layers);
            }
            // The redraw reads back what was just written. Since no blank lines were written,
            // placing rows by i leaves no gaps.
            string[] text = File.ReadAllLines(_layersPath);
            MainCanvas.Children.Clear();
            MainCanvas.Height = 30;
            int count = text.Count();
            for (int i = 0; i < count; i++)
            {

                if(!string.IsNullOrEmpty(text[i]))
                {
                    MainCanvas.Height += 30; 
                    LayerRow layerRow = new Layers.LayerRow(text[i]);
                    layerRow.Uid = i.ToString();
                    MainCanvas.Children.Add(layerRow);
                    Canvas.SetLeft(layerRow, 20);
                    Canvas.SetTop(layerRow, i * 30);
                }
                
            }
            MessageBox.Show("Saved");
        }

        private void ChangeModeBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to change mode of the AVCAD Database Manager?", "Information", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // The new window is created before this one closes, and ShowDialog then blocks
                // until that window closes.
                SelectUser selectUser = new SelectUser();
                this.Close();
                selectUser.ShowDialog();
            }
        }

        private void SaveBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
                save.FileName = "Layers.txt";
                save.Filter = "TXT Files (*.txt)|*.txt";
                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (!Directory.Exists(_layersFolderPath)) Directory.CreateDirectory(_layersFolderPath);
                    if (!File.Exists(_layersPath))
                    {
                        File.Create(_layersPath).Close();
                    }
                    // Passing true overwrites any file already at the chosen path.
                    File.Copy(_layersPath, save.FileName, true);
                    MessageBox.Show("Saved");
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a path that cannot be written, is reported only by its
                // message.
                MessageBox.Show(ex.Message);
            }
        }

        private void LoadBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                open.FileName = "Layers.txt";
                open.Filter = "TXT Files (*.txt)|*.txt";
                if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (!Directory.Exists(_layersFolderPath)) Directory.CreateDirectory(_layersFolderPath);
                    if (!File.Exists(_layersPath))
                    {
                        File.Create(_layersPath).Close();
                    }
                    List<string> importedLayers = File.ReadAllLines(open.FileName).ToList();
                    List<string> sharedLayers = File.ReadAllLines(_layersPath).ToList();
                    // Except yields the imported lines not already present, each once and in
                    // import order. Existing lines, duplicates included, stay as they were and the
                    // new lines are appended after them.
                    List<string> newLayers = importedLayers.Except(sharedLayers).ToList();
                    sharedLayers.AddRange(newLayers);
                    File.WriteAllLines(_layersPath, sharedLayers);

                    string[] text = File.ReadAllLines(_layersPath);
                    MainCanvas.Children.Clear();
                    MainCanvas.Height = 30;
                    int count = text.Count();
                    for (int i = 0; i < count; i++)
                    {
                        // Blank lines are no layers, as in the constructor and OK.
                        if (string.IsNullOrEmpty(text[i])) continue;
                        MainCanvas.Height += 30;
                        LayerRow layerRow = new Layers.LayerRow(text[i]);
                        // Uid and top use the file line index i, so a skipped blank line leaves
                        // its 30-unit slot empty.
                        layerRow.Uid = i.ToString();
                        MainCanvas.Children.Add(layerRow);
                        Canvas.SetLeft(layerRow, 20);
                        Canvas.SetTop(layerRow, i * 30);
                    }
                    // Merged lines are saved to the shared file at once; no OK is needed.
                    MessageBox.Show("Loaded");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
