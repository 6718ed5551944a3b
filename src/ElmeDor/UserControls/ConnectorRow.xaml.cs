/*
 * Shows one connector row on a canvas. The row has a layer combo box, quantity, connector and
 * description text boxes, a state toggle, an empty-slot toggle, a drag handle and a button that
 * moves the row to the opposite canvas. Typed text is filtered in place, and each edit asks the
 * hosting CreateDevice or HardOptions window to refresh its block. Reordering and moving both read
 * the connector list from the canvas, change it, clean the canvas, refill it and refresh the host.
 * StaticProperties.GlobalCanvasChange is held set during those rebuilds, so per-edit refreshes are
 * skipped until the rebuild has finished.
 */
using ZenvaVan;
using ElmeDor.Additional;
using ElmeDor.WPF;
using DotNetKit.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ElmeDor.UserControls
{
    /// <summary>
    /// Логика взаимодействия для ConnectorRow.xaml
    /// </summary>
    public partial class ConnectorRow : UserControl
    {
        /// <summary>
        /// True from a left-button press on the handle until release, or until a move arrives with
        /// the button already up; release only reorders while it is set.
        /// </summary>
        protected bool isDragging;
        /// <summary>
        /// Press point in this row's own coordinates; later vertical offsets are measured from it.
        /// </summary>
        private Point clickPosition;
        private Point clickPositionStart;
        /// <summary>
        /// Only Y is used: the latest vertical drag offset. It is read on release and reset to zero
        /// there, so a press and release with no move leaves the row's Y unchanged.
        /// </summary>
        private Point clickPositionEnd;
        private double deltaY;
        private string quantityRegex = @"(\d+)(-)?(\d+)?";
        /// <summary>
        /// Layers becomes the combo box's item list. Paste is swallowed on the quantity box, so
        /// text can reach it only through PreviewTextInput's filter.
        /// </summary>
        public ConnectorRow(List<string> Layers)
        {
            InitializeComponent();
            LayerComboBox.ItemsSource = Layers;
            QuantityTextBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, IgnorePaste));
        }
        private void QuantityTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every Replace below swaps one character for one character, so the length never
            // changes and the saved caret index still points at the same place after Text is
            // reassigned. For example, "a b" with the caret at 3 becomes "a_b" with the caret
            // still at 3.
            int caret = QuantityTextBox.CaretIndex;
            string text = QuantityTextBox.Text;
            text = text.Replace(" ", "_");
            text = text.Replace("/", "_");
            text = text.Replace(@"\", "_");
            text = text.Replace("<", "_");
            text = text.Replace(">", "_");
            text = text.Replace("*", "_");
            text = text.Replace("?", "_");
            text = text.Replace("|", "_");
            text = text.Replace(":", "_");
            text = text.Replace(";", "_");
            text = text.Replace("%", "_");
            text = text.Replace("#", "_");
            text = text.Replace("$", "_");
            text = text.Replace("&", "_");
            text = text.Replace(".", "_");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            QuantityTextBox.Text = text;
            QuantityTextBox.CaretIndex = caret;
            // The drag and move handlers set this flag while they rebuild canvases and refresh the
            // host once at the end, so edits made during a rebuild skip their own refresh.
            if (!StaticProperties.GlobalCanvasChange)
            {
                UpdateBlock(this);
            }
        }
        private void ConnTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            int caret = ConnTextBox.CaretIndex;
            // Text longer than eight characters is only highlighted in yellow, not cut. The
            // background returns to white once the text is back to eight characters or fewer.
            if (ConnTextBox.Text.Length > 8)
            {
                ConnTextBox.Background = Brushes.Yellow;
            }
            else { ConnTextBox.Background = Brushes.White; }
            string text = ConnTextBox.Text;
            // Underscore, parenthesis, colon, backslash and question mark become spaces, while
            // double and single quotes become underscores.
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace(@"\", " ");
            text = text.Replace("?", " ");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            ConnTextBox.Text = text;
            ConnTextBox.CaretIndex = caret;
            if (!StaticProperties.GlobalCanvasChange)
            {
                UpdateBlock(this);
            }
        }
        /// <summary>
        /// Walks up a fixed tree: ConnectorRow, then Canvas, ScrollViewer, Grid, Grid, then the owning
        /// window. Any other layout throws, and the empty catch turns that into no refresh at all.
        /// </summary>
        private void UpdateBlock(ConnectorRow uc)
        {
            try
            {
                Canvas canvas = (Canvas)uc.Parent;
                ScrollViewer scrollViewer = (ScrollViewer)canvas.Parent;
                Grid grid = (Grid)scrollViewer.Parent;
                Grid grid2 = (Grid)grid.Parent;
                if (grid2.Parent is ZenvaVan.CreateDevice)
                {

                    ZenvaVan.CreateDevice _CreateDevice = (ZenvaVan.CreateDevice)grid2.Parent;
                    _CreateDevice.RefreshBlock();
                }
                else
                {
                    HardOptions _HardOptions = (HardOptions)grid2.Parent;
                    _HardOptions.RefreshBlock();
                }
            }
            catch
            {
            }
        }
        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Input is rejected when the typed text holds any character other than a digit or
            // hyphen, so ranges such as "2-5" can be entered here.
            e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9-]+");
        }

        private void IgnorePaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void DescrTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This uses the same one-for-one replacements as the connector box, so the caret index
            // stays valid, but there is no length highlight.
            int caret = DescrTextBox.CaretIndex;
            string text = DescrTextBox.Text;
            text = text.Replace("_", " ");
            text = text.Replace("(", " ");
            text = text.Replace(":", " ");
            text = text.Replace(@"\", " ");
            text = text.Replace("?", " ");
            text = text.Replace("\"", "_");
            text = text.Replace("'", "_");
            DescrTextBox.Text = text;
            DescrTextBox.CaretIndex = caret;
            if (!StaticProperties.GlobalCanvasChange)
            {
                UpdateBlock(this);
            }
        }

        private void RemoveBTN_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void RemoveBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void RemoveBTN_Checked_1(object sender, RoutedEventArgs e)
        {

        }

        private void StateTextBox_Click(object sender, RoutedEventArgs e)
        {
            // When unchecked, the row is drawn at half opacity and its move button is disabled. A
            // null IsChecked takes the else branch.
            if (StateTextBox.IsChecked == false)
            {
                this.Opacity = 0.5;
                MoveUC.IsEnabled = false;
            }
            else
            {
                this.Opacity = 1;
                MoveUC.IsEnabled = true;
            }
            Canvas canvas = (Canvas)this.Parent;
            // The whole canvas is rebuilt from its own connector list, so the state change shows
            // up in every row's layout. Errors in the rebuild are caught, and the finally block
            // always restores the cursor.
            List<Connector> connectors = CanvasMethods.GetConnectorsFromCanvas(canvas,true);
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                CanvasMethods.CanvasClean(canvas);
                CanvasMethods.CanvasAddConnector(connectors, canvas,true);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            ScrollViewer scrollViewer = (ScrollViewer)canvas.Parent;
            Grid grid = (Grid)scrollViewer.Parent;
            Grid grid2 = (Grid)grid.Parent;
            try
            {
                // The cast chooses the host: if the window is not a CreateDevice, the cast throws
                // InvalidCastException and the HardOptions branch refreshes instead.
                ZenvaVan.CreateDevice _CreateDevice = (ZenvaVan.CreateDevice)grid2.Parent;
                _CreateDevice.RefreshBlock();
            }
            catch (InvalidCastException)
            {
                HardOptions _HardOptions = (HardOptions)grid2.Parent;
                _HardOptions.RefreshBlock();
            }
        }

        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void StateTextBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            this.isDragging = true;
            // The mouse is captured on the pressed element so that moves and the release still
            // reach these handlers when the pointer leaves it.
            this.clickPosition = e.GetPosition(this);
            clickPositionStart.Y = clickPosition.Y;
            element.CaptureMouse();
            // deltaY is this row's stored top on its own canvas, input or output; on release, top
            // plus drag distance gives its new place.
            deltaY = Canvas.GetTop(this);
        }


        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (this.isDragging && element != null)
            {
                if ((e.LeftButton == MouseButtonState.Pressed)
                            && ((Math.Abs(20)) > SystemParameters.MinimumHorizontalDragDistance
                                || (Math.Abs(20)) > SystemParameters.MinimumVerticalDragDistance))
                {
                    // The offset is the current Y minus the press Y: pressed at 10 and now at 45
                    // gives 35. A render transform shifts the element only on screen, and
                    // Canvas.Top stays put until release.
                    Point currentPosition = e.GetPosition(this);


                    var transform = element.RenderTransform as TranslateTransform
                            ?? new TranslateTransform();

                    transform.Y = (currentPosition.Y - this.clickPosition.Y);
                    element.RenderTransform = new TranslateTransform(transform.X, transform.Y);
                    clickPositionEnd.Y = transform.Y;
                    //This is a drag operation.                                    
                }
                else
                {
                    this.isDragging = false;
                }
            }
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (this.isDragging)
                {
                    // This stays set for the whole rebuild, so text and selection handlers fired
                    // by the refill skip their own refresh. The inner finally clears it on every
                    // path.
                    StaticProperties.GlobalCanvasChange = true;
                    this.isDragging = false;
                    UIElement element = sender as UIElement;
                    element.ReleaseMouseCapture();
                    // The on-screen shift is dropped, because the new place comes from the rebuilt
                    // canvas instead.
                    element.RenderTransform = new TranslateTransform(0, 0);
                    Canvas canvas = (Canvas)this.Parent;
                    List<Connector> connectors = CanvasMethods.GetConnectorsFromCanvas(canvas, true);
                    CanvasMethods.CanvasClean(canvas);
                    // The row's position among the canvas children is taken as its position in the
                    // connector list.
                    int index = ((Canvas)this.Parent).Children.IndexOf(this);
                    try
                    {
                        // The new Y is the stored top plus the drag offset. A row at top 120
                        // dragged up by 70 gets Y 50.
                        connectors[index].ConnectorY = (deltaY + clickPositionEnd.Y);
                        connectors = connectors.OrderBy(obj => obj.ConnectorY).ToList();
                        // The existing Index values are sorted and handed out again in the new
                        // vertical order, so the set of indexes stays the same. Rows indexed 0, 1
                        // and 2 at Y 0, 40 and 80, with row 2 dragged to Y 10, sort as row 0, row
                        // 2, row 1, and row 2 takes index 1 while row 1 takes index 2.
                        List<int> indexes = connectors.Select(x => x.Index).OrderBy(x => x).ToList();
                        for (int i = 0; i < indexes.Count; i++)
                        {
                            connectors.ElementAt(i).Index = indexes.ElementAt(i);
                        }
                        clickPositionEnd.Y = 0;
                        CanvasMethods.CanvasAddConnector(connectors, canvas,true);
                    }
                    catch (Exception ex)
                    {
                    }
                    ScrollViewer scrollViewer = (ScrollViewer)canvas.Parent;
                    Grid grid = (Grid)scrollViewer.Parent;
                    Grid grid2 = (Grid)grid.Parent;
                    try
                    {
                        ZenvaVan.CreateDevice _CreateDevice = (ZenvaVan.CreateDevice)grid2.Parent;
                        _CreateDevice.RefreshBlock();
                        StaticProperties.GlobalCanvasChange = false;
                    }
                    catch (InvalidCastException)
                    {
                        HardOptions _HardOptions = (HardOptions)grid2.Parent;
                        _HardOptions.RefreshBlock();
                        StaticProperties.GlobalCanvasChange = false;
                    }
                    finally { StaticProperties.GlobalCanvasChange = false; }


                }
            }
            catch (Exception ex) { }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }

        private void MoveUC_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                StaticProperties.GlobalCanvasChange = true;
                try
                {
                    Canvas canvas = (Canvas)this.Parent;
                    ScrollViewer scrollViewer = (ScrollViewer)canvas.Parent;
                    Grid grid = (Grid)scrollViewer.Parent;
                    Grid grid2 = (Grid)grid.Parent;
                    // This row's connector is taken from the source list, and the connectors left
                    // behind are renumbered from zero. Removing index 1 from indexes 0 to 3 leaves
                    // 0, 1 and 2.
                    List<Connector> connectors = CanvasMethods.GetConnectorsFromCanvas(canvas, true);
                    int index = ((Canvas)this.Parent).Children.IndexOf(this);
                    Connector movedConnector = connectors[index];
                    connectors.RemoveAt(index);
                    for (int i = 0; i < connectors.Count; i++)
                    {
                        connectors.ElementAt(i).Index = i;
                    }
                    CanvasMethods.CanvasClean(canvas);
                    CanvasMethods.CanvasAddConnector(connectors, canvas,true);
                    if (grid2.Parent is ZenvaVan.CreateDevice)
                    {

                        ZenvaVan.CreateDevice _CreateDevice = (ZenvaVan.CreateDevice)grid2.Parent;
                        Canvas targetCanvas;
                        // A canvas named Canvas_IN sends the row to the host's Canvas_OUT. Any
                        // other name sends it to Canvas_IN.
                        if (canvas.Name == "Canvas_IN") { targetCanvas = _CreateDevice.Canvas_OUT; } else targetCanvas = _CreateDevice.Canvas_IN;
                        List<Connector> targetConnectors = CanvasMethods.GetConnectorsFromCanvas(targetCanvas);
                        // The moved connector is appended after the target's existing connectors
                        // and takes the last index.
                        targetConnectors.Add(movedConnector);
                        for (int i = 0; i < targetConnectors.Count; i++)
                        {
                            targetConnectors.ElementAt(i).Index = i;
                        }
                        CanvasMethods.CanvasClean(targetCanvas);
                        // When the target canvas has fewer children than connectors, AddUCtoCanvas
                        // is called once before the refill.
                        if (targetCanvas.Children.Count < targetConnectors.Count)
                        {
                            CanvasMethods.AddUCtoCanvas(targetCanvas);
                        }
                        CanvasMethods.CanvasAddConnector(targetConnectors, targetCanvas, true);
                        _CreateDevice.RefreshBlock();
                       
                        StaticProperties.GlobalCanvasChange = false;
                    }
                    else
                    {
                        HardOptions _HardOptions = (HardOptions)grid2.Parent;
                        Canvas targetCanvas;
                        if (canvas.Name == "Canvas_IN") { targetCanvas = _HardOptions.Canvas_OUT; } else targetCanvas = _HardOptions.Canvas_IN;
                        List<Connector> targetConnectors = CanvasMethods.GetConnectorsFromCanvas(targetCanvas);
                        targetConnectors.Add(movedConnector);
                        for (int i = 0; i < targetConnectors.Count; i++)
                        {
                            targetConnectors.ElementAt(i).Index = i;
                        }
                        CanvasMethods.CanvasClean(targetCanvas);
                        if (targetCanvas.Children.Count < targetConnectors.Count)
                        {
                            CanvasMethods.AddUCtoCanvas(targetCanvas);
                        }
                        CanvasMethods.CanvasAddConnector(targetConnectors, targetCanvas, true);
                        _HardOptions.RefreshBlock();
                        StaticProperties.GlobalCanvasChange = false;
                    }

                }
                catch { }
                finally { StaticProperties.GlobalCanvasChange = false; }
            }
            catch (Exception ex) { }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void EmptyTextBox_Click(object sender, RoutedEventArgs e)
        {

            if (EmptyTextBox.IsChecked==true)
            {
                // When checked, the row is filled with fixed placeholder values; when unchecked,
                // they are cleared and the layer is deselected. Each assignment runs the matching
                // change handler, which refreshes the host unless GlobalCanvasChange is set.
                // "SPACE" passes the text filters unchanged and stays under the eight-character
                // highlight.
                LayerComboBox.SelectedItem = "Analog Audio";
                QuantityTextBox.Text = "1";
                ConnTextBox.Text = "SPACE";
                DescrTextBox.Text = "SPACE";
            }
            else
            {
                LayerComboBox.SelectedIndex = -1;
                ConnTextBox.Text = "";
                DescrTextBox.Text = "";
                QuantityTextBox.Text = "";
            }
            // As in the state toggle, the canvas is rebuilt from its own list, and then the host
            // is chosen by cast and refreshed.
            Canvas canvas = (Canvas)this.Parent;
            List<Connector> connectors = CanvasMethods.GetConnectorsFromCanvas(canvas, true);
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                CanvasMethods.CanvasClean(canvas);
                CanvasMethods.CanvasAddConnector(connectors, canvas, true);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            ScrollViewer scrollViewer = (ScrollViewer)canvas.Parent;
            Grid grid = (Grid)scrollViewer.Parent;
            Grid grid2 = (Grid)grid.Parent;
            try
            {
                ZenvaVan.CreateDevice _CreateDevice = (ZenvaVan.CreateDevice)grid2.Parent;
                _CreateDevice.RefreshBlock();
            }
            catch (InvalidCastException)
            {
                HardOptions _HardOptions = (HardOptions)grid2.Parent;
                _HardOptions.RefreshBlock();
            }
        }

        private void LayerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A layer change refreshes the host in the same way as a text edit, and is skipped
            // while a rebuild holds the flag.
            if (!StaticProperties.GlobalCanvasChange)
            {
                UpdateBlock(this);
            }
        }
    }
}
