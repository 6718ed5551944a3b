/*
 * Draws one device as a block-diagram symbol on a WPF Canvas, and the constructor does all the
 * work. It clears the canvas and the shared lists, parses the input and output strings into one
 * type and one description per connector, and sizes a white rectangle from whichever side has more
 * connectors. It then adds the rectangle, a short stub line per connector, and text for the name,
 * short name, model, power and each connector. All parsing state is in static fields shared by
 * every instance, so each construction resets them before use and clears the lists again after
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZenvaVan
{
    public class CanvasDraw
    {


        static int SUM_INs = 0;
        static int SUM_OUTs = 0;
        /// <summary>
        /// Parallel lists filled by Inputs and Outputs: index i holds the type shown outside the
        /// block for connector i, and the matching _Descr list holds its description shown inside.
        /// </summary>
        static List<string> LIST_INs = new List<string>();
        static List<string> LIST_OUTs = new List<string>();

        static List<string> LIST_INs_Descr = new List<string>();
        static List<string> LIST_OUTs_Descr = new List<string>();
        static string Layer_INs;
        static string Layer_OUTs;
        /// <summary>
        /// Vertical pitch in pixels between connector rows; stubs, labels and block height all step
        /// by it.
        /// </summary>
        static int Between_Lines = 15;
        static int Number;
        static string Type;
        static string Description;


        public CanvasDraw(string INs, string OUTs, Canvas BlockCanvas, string Sysname, string ShortName, string ShortModel, string Power)
        {
            BlockCanvas.Children.Clear();
            PurgeList(LIST_INs);
            PurgeList(LIST_OUTs);
            PurgeList(LIST_INs_Descr);
            PurgeList(LIST_OUTs_Descr);
            SUM_INs = 0;
            SUM_OUTs = 0;


            INs_Info_Divide(INs);
            OUTs_Info_Divide(OUTs);

            

            // Height is 2 * 15 = 30 with no connectors, otherwise the larger count times 15 plus
            // 22; for example 3 inputs and 5 outputs give 5 * 15 + 22 = 97, and the canvas becomes
            // 97 + 45 = 142 high.
            int Block_Height = 0;
            int Block_Width = 130;
            if (SUM_INs == 0 && SUM_OUTs == 0)
            {
                Block_Height = 2 * Between_Lines;
            }
            else
            { 
                if (SUM_INs < SUM_OUTs)
                {
                    Block_Height = SUM_OUTs * Between_Lines + 22;
                }
                else
                {
                    Block_Height = SUM_INs * Between_Lines + 22;
                }
            }
            BlockCanvas.Height = Block_Height + 3 * Between_Lines;
            Rectangle block = new Rectangle();
            block.Stroke = Brushes.Black;
            block.Fill = Brushes.White;
            block.Width = Block_Width;
            block.Height = Block_Height;
            BlockCanvas.Children.Add(block);
            // The rectangle spans x 100 to 230 from y 20; every stub and text offset below is tied
            // to these numbers.
            Canvas.SetLeft(block, 100);
            Canvas.SetTop(block, 20);

            
            

            // Centred text at x 105 with width 120 has its centre at x 165, the middle of the
            // block.
            Text(105, 5, Sysname, BlockCanvas, "Center");

            // Row i sits at y 41 + 15i, so the first stub is 21 pixels below the block top; output
            // stubs mirror these on the right edge, x 230 to 245.
            for (int i = 0; i < SUM_INs; i++)
            {
                Line line_in_1 = new Line();
                line_in_1.Stroke = Brushes.Black;
                line_in_1.X1 = 85;
                line_in_1.X2 = 100;
                line_in_1.Y1 = 41 + i * Between_Lines;
                line_in_1.Y2 = 41 + i * Between_Lines;
                line_in_1.StrokeThickness = 1;
                BlockCanvas.Children.Add(line_in_1);
            }

            for (int i = 0; i < SUM_OUTs; i++)
            {
                Line line_out_1 = new Line();
                line_out_1.Stroke = Brushes.Black;
                line_out_1.X1 = 230;
                line_out_1.X2 = 245;
                line_out_1.Y1 = 41 + i * Between_Lines;
                line_out_1.Y2 = 41 + i * Between_Lines;
                line_out_1.StrokeThickness = 1;
                BlockCanvas.Children.Add(line_out_1);
            }
            Text(105, 17, ShortName, BlockCanvas, "Center");
            Text(105, 25, ShortModel, BlockCanvas, "Center");
            // The power line lands 15 pixels above the block's bottom edge at Block_Height + 20.
            Text(105, Block_Height + 5, Power + " W", BlockCanvas, "Center");


            // Type labels are 120 wide and right-aligned from x -25, so they end at x 95 just left
            // of the input stubs; output types start at x 235, past the right stubs.
            for (int i = 0; i < SUM_INs; i++)
            {
                Text(-25, 27 + i * Between_Lines, LIST_INs[i], BlockCanvas, "Right");
            }
            LIST_INs.Clear();
            for (int i = 0; i < SUM_OUTs; i++)
            {
                Text(235, 27 + i * Between_Lines, LIST_OUTs[i], BlockCanvas, "Left");
            }
            LIST_OUTs.Clear();
            // Input and output descriptions share the 105 to 225 band inside the block, aligned to
            // opposite sides so both fit on one row.
            for (int i = 0; i < SUM_INs; i++)
            {
                Text(105, 33 + i * Between_Lines, LIST_INs_Descr[i], BlockCanvas, "Left");
            }
            LIST_INs_Descr.Clear();
            for (int i = 0; i < SUM_OUTs; i++)
            {
                Text(105, 33 + i * Between_Lines, LIST_OUTs_Descr[i], BlockCanvas, "Right");
            }
            LIST_OUTs_Descr.Clear();
        }

        /// <summary>
        /// Splits on backslashes into entries of the form layer:count_type(description and passes
        /// each to Inputs; the text before ':' goes to Layer_INs.
        /// </summary>
        void INs_Info_Divide(string INs)
        {
            string[] words = INs.Split('\\');
            int index = 0;
            SUM_INs = 0;
            while (index < words.Count())
            {
                string entry = words[index];
                string[] temp_words = entry.Split(':');
                Layer_INs = temp_words[0];
                // "No" is the stored "none": the block gets no inputs.
                if (INs == "No") return;
                Inputs(temp_words);
                index += 1;
            }
        }

        /// <summary>
        /// For example '2_XLR(Mic' gives Number 2, two 'XLR' types and descriptions 'Mic 1' and
        /// 'Mic 2'; a count of 1 keeps the description unnumbered. An entry lacking ':', '_' or '('
        /// throws IndexOutOfRangeException, and a non-numeric count throws FormatException.
        /// </summary>
        void Inputs(string[] temp_words)
        {
            string s = temp_words[1];
            temp_words = s.Split('_');
            Number = Convert.ToInt32(temp_words[0]);
            SUM_INs += Number;
            s = temp_words[1];
            temp_words = s.Split('(');
            Type = temp_words[0];
            for (int i = 0; i < Number; i++)
            {
                LIST_INs.Add(Type);
            }
            Description = temp_words[1];
            for (int i = 0; i < Number; i++)
            {
                if (Number > 1)
                    LIST_INs_Descr.Add(Description + " " + (i + 1).ToString());
                else
                    LIST_INs_Descr.Add(Description);
            }
        }

        /// <summary>
        /// Output counterpart of INs_Info_Divide with the same entry format, filling Layer_OUTs
        /// and, through Outputs, SUM_OUTs and the output lists.
        /// </summary>
        void OUTs_Info_Divide(string OUTs)
        {
            string[] words = OUTs.Split('\\');
            int index = 0;
            SUM_OUTs = 0;
            while (index < words.Count())
            {
                string entry = words[index];
                string[] temp_words = entry.Split(':');
                Layer_OUTs = temp_words[0];
                // Same rule as for inputs: "No" leaves the block with no outputs.
                if (OUTs == "No") return;
                Outputs(temp_words);
                index += 1;
            }
        }

        void Outputs(string[] temp_words)
        {
            string s = temp_words[1];
            temp_words = s.Split('_');
            Number = Convert.ToInt32(temp_words[0]);
            SUM_OUTs += Number;
            s = temp_words[1];
            temp_words = s.Split('(');
            Type = temp_words[0];
            for(int i=0; i< Number; i++)
            {
                LIST_OUTs.Add(Type);
            }
            Description = temp_words[1];
            for (int i = 0; i < Number; i++)
            {
                if (Number > 1)
                    LIST_OUTs_Descr.Add(Description + " " + (i + 1).ToString());
                else
                    LIST_OUTs_Descr.Add(Description);
            }
        }

        /// <summary>
        /// Adds a 120-wide, size-10 black TextBlock at (x, y); 'Center' also sets
        /// HorizontalAlignment, and any unknown alignment string keeps the defaults.
        /// </summary>
        void Text(double x, double y, string text, Canvas BlockCanvas, string Alignment)
        {
            var tb = new TextBlock(new Run());
            tb.Width = 120;
            tb.FontSize = 10;
            tb.Text = text;
            if (Alignment.Equals("Right"))
            {
                tb.TextAlignment = System.Windows.TextAlignment.Right;
            }
            if (Alignment.Equals("Left"))
            {
                tb.TextAlignment = System.Windows.TextAlignment.Left;
            }
            if (Alignment.Equals("Center"))
            {
                tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                tb.TextAlignment = TextAlignment.Center;
            }
            tb.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            Canvas.SetLeft(tb, x);
            Canvas.SetTop(tb, y);
            BlockCanvas.Children.Add(tb);
        }

        void PurgeList(List<string> ConnectorList)
        {
            ConnectorList.Clear();
        }
    }
        
       
    
}
