/*
 * Lays out ConnectorRow controls on a canvas as a vertical stack of rows 30 units apart, and
 * converts between those rows and Connector objects. Redraw builds the rows and add appends one;
 * the CanvasAddConnector overloads write connector data into rows that already exist, and
 * GetConnectorsFromCanvas reads the rows back. The position i*30 ties the two sides together: a
 * connector's Index picks the child and ConnectorY records its offset. Filling and reading both
 * treat the canvas children as ConnectorRow controls, so the rows must be built before connectors
 * are written into them.
 */
using ElmeDor.Additional;
using ElmeDor.Layers;
using ElmeDor.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElmeDor.WPF
{
    public static class CanvasMethods
    {
        private static string quantityRegex = @"(\d+)(-)?(\d+)?";
        /// <summary>
        /// Clears the canvas and builds quantity rows, each holding its position in Uid and placed
        /// 20 units from the left at i*30. For quantity 3 the canvas is 90 tall, with rows at 0, 30
        /// and 60. Every row is offered the same list of layer names, taken from the keys of the
        /// layer map.
        /// </summary>
        public static void CanvasRedrawUC(int quantity, Canvas canvas)
        {
            canvas.Children.Clear();
            canvas.Height = quantity * 30;
            for (int i = 0; i < quantity; i++)
            {
                ConnectorRow uc = new ConnectorRow(Layers.Layers.GetLayers().Keys.ToList());
                uc.Uid = i.ToString();
                canvas.Children.Add(uc);
                Canvas.SetLeft(uc, 20);
                Canvas.SetTop(uc, i * 30);
            }
            // On each resize every row is stretched to the canvas width less the 20-unit left
            // margin; at widths of 20 or less the row width is left as it is.
            canvas.SizeChanged += (s, e) =>
            {
                foreach (var item in canvas.Children)
                {
                    ConnectorRow uc = item as ConnectorRow;
                    if (uc != null)
                    {
                        if (canvas.ActualWidth > 20)
                        {
                            uc.Width = canvas.ActualWidth - 20;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Grows the canvas by one row and places the new row under the last child, at
        /// (Count-1)*30, which relies on the existing children already sitting at 0, 30, 60 and so
        /// on. Unlike the redraw, it sets no Uid.
        /// </summary>
        public static void AddUCtoCanvas(Canvas canvas)
        {
            canvas.Height += 30;
            ConnectorRow uc = new ConnectorRow(Layers.Layers.GetLayers().Keys.ToList());
            canvas.Children.Add(uc);
            Canvas.SetLeft(uc, 20);
            Canvas.SetTop(uc, (canvas.Children.Count-1)*30);

        }

        /// <summary>
        /// Writes each connector into the row at the same position as the connector in the list, so
        /// the list must not be longer than the canvas child count or the indexer throws. An empty
        /// connector still gets its layer and text written, but those fields are hidden and the
        /// empty box is checked; otherwise the fields are shown.
        /// </summary>
        public static void CanvasAddConnector(List<Additional.Connector> list, Canvas canvas)
        {
            int index = 0;
            foreach (Additional.Connector item in list)
            {
                string layer = item.Layer;
                ConnectorRow uc = (ConnectorRow)canvas.Children[index];
                int layerNumber = Layers.Layers.GetLayerNumber(layer);
                
                if (item.IsEmpty == true)
                {
                    //Randam kuris sluuoksnis ir parasomas tekstas
                    uc.LayerComboBox.SelectedIndex = layerNumber;
                    uc.QuantityTextBox.Text = item.Quantity;
                    uc.ConnTextBox.Text = item.ConnectorInfo;
                    uc.DescrTextBox.Text = item.Description;
                    uc.StateTextBox.IsChecked = item.Visible;
                    uc.LayerComboBox.Visibility = Visibility.Hidden;
                    uc.QuantityTextBox.Visibility = Visibility.Hidden;
                    uc.ConnTextBox.Visibility = Visibility.Hidden;
                    uc.DescrTextBox.Visibility = Visibility.Hidden;
                    uc.EmptyTextBox.IsChecked = true;
                }
                else
                {
                    //Randam kuris sluuoksnis ir parasomas tekstas
                    uc.LayerComboBox.SelectedIndex = layerNumber;
                    uc.QuantityTextBox.Text = item.Quantity;
                    uc.ConnTextBox.Text = item.ConnectorInfo;
                    uc.DescrTextBox.Text = item.Description;
                    uc.StateTextBox.IsChecked = item.Visible;
                    uc.EmptyTextBox.IsChecked = false;
                    uc.LayerComboBox.Visibility = Visibility.Visible;
                    uc.QuantityTextBox.Visibility = Visibility.Visible;
                    uc.ConnTextBox.Visibility = Visibility.Visible;
                    uc.DescrTextBox.Visibility = Visibility.Visible;
                }


                index++;
            }
        }

        /// <summary>
        /// Unlike the other overload, each connector goes to the child named by its own Index, so
        /// the list may skip rows. An invisible connector's row is greyed to half opacity and its
        /// move control is disabled. Any error for one connector, such as an Index past the last
        /// child, skips only that connector.
        /// </summary>
        public static void CanvasAddConnector(List<Additional.Connector> list, Canvas canvas, bool IsDragNDrop)
        {
            int index = 0;
            foreach (Additional.Connector item in list)
            {
                try
                {
                    string layer = item.Layer;
                    ConnectorRow uc = (ConnectorRow)canvas.Children[item.Index];
                    uc.StateTextBox.IsChecked = item.Visible;
                    // The empty flag is written first because the branch below reads it back from
                    // the checkbox.
                    uc.EmptyTextBox.IsChecked = item.IsEmpty;
                    // Only the invisible case changes opacity and the move control here; a visible
                    // connector leaves them as they were, and CanvasClean is what sets them back.
                    if (item.Visible == false)
                    {
                        uc.MoveUC.IsEnabled = false;
                        uc.Opacity = 0.5;
                    }
                    // A row with no layer gets none selected.
                    int layerNumber = layer == null ? -1 : Layers.Layers.GetLayerNumber(layer);

                    if (uc.EmptyTextBox.IsChecked == true)
                    {
                        //Randam kuris sluuoksnis ir parasomas tekstas
                        uc.LayerComboBox.SelectedIndex = layerNumber;
                        uc.QuantityTextBox.Text = item.Quantity;
                        uc.ConnTextBox.Text = item.ConnectorInfo;
                        uc.DescrTextBox.Text = item.Description;
                        uc.LayerComboBox.Visibility = Visibility.Hidden;
                        uc.QuantityTextBox.Visibility = Visibility.Hidden;
                        uc.ConnTextBox.Visibility = Visibility.Hidden;
                        uc.DescrTextBox.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        //Randam kuris sluuoksnis ir parasomas tekstas
                        uc.LayerComboBox.SelectedIndex = layerNumber;
                        uc.QuantityTextBox.Text = item.Quantity;
                        uc.ConnTextBox.Text = item.ConnectorInfo;
                        uc.DescrTextBox.Text = item.Description;
                        uc.LayerComboBox.Visibility = Visibility.Visible;
                        uc.QuantityTextBox.Visibility = Visibility.Visible;
                        uc.ConnTextBox.Visibility = Visibility.Visible;
                        uc.DescrTextBox.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                }

                index++;
            }
        }


        public static void CanvasClean(Canvas canvas)
        {
            // Each child is cast to ConnectorRow, so any other child type throws here. The empty flag and
            // field visibility are not reset.
            foreach (ConnectorRow item in canvas.Children)
            {
                item.QuantityTextBox.Text = "";
                item.ConnTextBox.Text = "";
                item.DescrTextBox.Text = "";
                // Rows are reset to visible with no layer selected, which GetConnectorsFromCanvas
                // treats as an unfilled row.
                item.StateTextBox.IsChecked = true;
                item.LayerComboBox.SelectedIndex = -1;
                item.MoveUC.IsEnabled = true;
                item.Opacity = 1;
            }
        }

        /// <summary>
        /// Reads the rows top to bottom and returns only rows that have both a layer and a
        /// quantity. Skipped rows still advance Index but not ConnectorY, so ConnectorY packs the
        /// kept rows together. Example: rows 0 and 2 filled and row 1 with no layer give Index 0
        /// and 2, with ConnectorY 0 and 30. Blank connector and description text become a single
        /// space.
        /// </summary>
        public static List<Additional.Connector> GetConnectorsFromCanvas(Canvas canvas)
        {
            List<Additional.Connector> list = new List<Additional.Connector>();
            double connY = -30;
            int connIndex = -1;
            foreach (ConnectorRow item in canvas.Children)
            {
                connIndex++;
                try
                {
                    Additional.Connector conn = new Additional.Connector();
                    // IsChecked.Value throws on an unset checkbox, and the catch then drops that
                    // row.
                    conn.Visible = item.StateTextBox.IsChecked.Value;
                    if (item.LayerComboBox.SelectedItem == null)
                    {
                        continue;
                    }
                    if (item.QuantityTextBox.Text == "")
                    {

                        continue;
                    }
                    conn.Layer = item.LayerComboBox.SelectedItem.ToString();
                    conn.Quantity = item.QuantityTextBox.Text;
                    conn.ConnectorY = connY + 30;
                    conn.Index = connIndex;
                    connY = connY + 30;
                    if (item.ConnTextBox.Text == "")
                    {
                        conn.ConnectorInfo = " ";
                    }
                    else { conn.ConnectorInfo = item.ConnTextBox.Text; }
                    if (item.DescrTextBox.Text == "")
                    {
                        conn.Description = " ";
                    }
                    else { conn.Description = item.DescrTextBox.Text; }
                    // The empty marker is recognised only by this exact set of values; any
                    // difference, such as a quantity of 2, yields a normal connector.
                    if (conn.Layer == "Analog Audio" && conn.Quantity == "1" && conn.Description == "SPACE" && conn.ConnectorInfo == "SPACE")
                    {
                        conn.IsEmpty = true;
                    }
                    else
                    {
                        conn.IsEmpty = false;
                    }
                    list.Add(conn);
                }
                catch (Exception)
                {
                }
            }
            return list;
        }

        /// <summary>
        /// Keeps one connector per row, so the result lines up with the canvas children by
        /// position. A row without a layer yields only its position and visibility, and a row
        /// without a quantity also keeps its layer. Blank text fields are left unset here instead
        /// of becoming a space.
        /// </summary>
        public static List<Additional.Connector> GetConnectorsFromCanvas(Canvas canvas, bool everyRow)
        {
            List<Additional.Connector> list = new List<Additional.Connector>();
            double connY = -30;
            int connIndex = -1;
            foreach (ConnectorRow item in canvas.Children)
            {
                connIndex++;
                try
                {
                    Additional.Connector conn = new Additional.Connector();
                    conn.Visible = item.StateTextBox.IsChecked.Value;
                    if (item.LayerComboBox.SelectedItem == null)
                    {
                        list.Add(new Additional.Connector { Index = connIndex, ConnectorY = connY + 30, Visible = item.StateTextBox.IsChecked.Value });
                        connY = connY + 30;
                        continue;
                    }
                    if (item.QuantityTextBox.Text == "")
                    {
                        list.Add(new Additional.Connector { Index = connIndex, ConnectorY = connY + 30, Visible = item.StateTextBox.IsChecked.Value, Layer = item.LayerComboBox.SelectedItem.ToString() });
                        connY = connY + 30;
                        continue;
                    }
                    conn.Layer = item.LayerComboBox.SelectedItem.ToString();
                    conn.Quantity = item.QuantityTextBox.Text;
                    conn.ConnectorY = connY + 30;
                    conn.Index = connIndex;
                    connY = connY + 30;
                    if (item.ConnTextBox.Text == "")
                    {
                        
                    }
                    else { conn.ConnectorInfo = item.ConnTextBox.Text; }
                    if (item.DescrTextBox.Text == "")
                    {
                       
                    }
                    else { conn.Description = item.DescrTextBox.Text; }
                    // Unset text stays null in this overload, so a row with blank connector or
                    // description text can never match the empty marker.
                    if (conn.Layer == "Analog Audio" && conn.Quantity == "1" && conn.Description == "SPACE" && conn.ConnectorInfo == "SPACE")
                    {
                        conn.IsEmpty = true;
                    }
                    else
                    {
                        conn.IsEmpty = false;
                    }
                    list.Add(conn);
                }
                catch (Exception)
                {
                    // A failing row still holds its place in the list but does not advance
                    // ConnectorY, so every later row sits 30 higher than Index*30 would give.
                    list.Add(new Additional.Connector { Index = connIndex});
                }
            }
            return list;
        }

    }
}
