// Replacement for SpreadsheetLight (not served here): reads and writes .xlsx workbooks through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = System.Drawing.Color;

namespace SpreadsheetLight
{
    public class SLWorksheetStatistics
    {
        public int EndRowIndex { get; internal set; }
        public int EndColumnIndex { get; internal set; }
    }

    public class SLFill
    {
        internal PatternValues Pattern = PatternValues.None;
        internal Color Foreground;
        internal Color Background;

        public void SetPattern(PatternValues patternType, Color foregroundColor, Color backgroundColor)
        {
            Pattern = patternType;
            Foreground = foregroundColor;
            Background = backgroundColor;
        }
    }

    public class SLBorderSide
    {
        public BorderStyleValues BorderStyle { get; set; } = BorderStyleValues.None;
    }

    public class SLBorder
    {
        public SLBorderSide LeftBorder { get; } = new SLBorderSide();
        public SLBorderSide RightBorder { get; } = new SLBorderSide();
        public SLBorderSide TopBorder { get; } = new SLBorderSide();
        public SLBorderSide BottomBorder { get; } = new SLBorderSide();
    }

    public class SLStyle
    {
        public SLFill Fill { get; } = new SLFill();
        public SLBorder Border { get; } = new SLBorder();
    }

    public class SLDocument : IDisposable
    {
        private class SLSheet
        {
            public string Name;
            public SortedDictionary<(int Row, int Column), string> Values = new SortedDictionary<(int, int), string>();
            public Dictionary<(int Row, int Column), SLStyle> Styles = new Dictionary<(int, int), SLStyle>();
            public SortedDictionary<int, double> Widths = new SortedDictionary<int, double>();
        }

        private readonly List<SLSheet> sheets = new List<SLSheet>();
        private SLSheet current;

        /// <summary>A new workbook, holding one sheet, "Sheet1".</summary>
        public SLDocument()
        {
            AddWorksheet("Sheet1");
        }

        /// <summary>Opens the workbook at the path, with its first sheet selected.</summary>
        public SLDocument(string filePath)
        {
            // Only the text of each cell is read. Fills, borders, column widths and other
            // formatting in the file are not kept, so SaveAs writes none of them back.
            // SpreadsheetLight keeps a loaded workbook's formatting when it saves.
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(filePath, false))
            {
                WorkbookPart workbookPart = document.WorkbookPart;
                List<string> sharedStrings = workbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(x => x.InnerText).ToList() ?? new List<string>();
                foreach (Sheet sheet in workbookPart.Workbook.Sheets.Elements<Sheet>())
                {
                    SLSheet slSheet = new SLSheet { Name = sheet.Name };
                    WorksheetPart part = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                    foreach (Cell cell in part.Worksheet.Descendants<Cell>())
                    {
                        string value;
                        if (cell.DataType?.Value == CellValues.SharedString)
                            value = sharedStrings[int.Parse(cell.CellValue.Text)];
                        else if (cell.DataType?.Value == CellValues.InlineString)
                            value = cell.InlineString.InnerText;
                        else
                            value = cell.CellValue?.Text;
                        if (value != null)
                            slSheet.Values[ParseReference(cell.CellReference)] = value;
                    }
                    sheets.Add(slSheet);
                }
            }
            current = sheets.FirstOrDefault();
        }

        private SLSheet Find(string name) => sheets.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool SelectWorksheet(string worksheetName)
        {
            SLSheet sheet = Find(worksheetName);
            if (sheet == null)
                return false;
            current = sheet;
            return true;
        }

        /// <summary>Adds a sheet and selects it.</summary>
        public bool AddWorksheet(string worksheetName)
        {
            if (Find(worksheetName) != null)
                return false;
            current = new SLSheet { Name = worksheetName };
            sheets.Add(current);
            return true;
        }

        /// <summary>Deletes a sheet other than the selected one.</summary>
        public bool DeleteWorksheet(string worksheetName)
        {
            SLSheet sheet = Find(worksheetName);
            if (sheet == null || sheet == current)
                return false;
            return sheets.Remove(sheet);
        }

        public SLWorksheetStatistics GetWorksheetStatistics()
        {
            return new SLWorksheetStatistics
            {
                EndRowIndex = current.Values.Keys.Select(x => x.Row).DefaultIfEmpty(0).Max(),
                EndColumnIndex = current.Values.Keys.Select(x => x.Column).DefaultIfEmpty(0).Max()
            };
        }

        public string GetCellValueAsString(int rowIndex, int columnIndex)
        {
            return current.Values.TryGetValue((rowIndex, columnIndex), out string value) ? value : string.Empty;
        }

        public bool SetCellValue(int rowIndex, int columnIndex, string data)
        {
            if (rowIndex < 1 || columnIndex < 1)
                return false;
            current.Values[(rowIndex, columnIndex)] = data ?? string.Empty;
            return true;
        }

        public SLStyle CreateStyle() => new SLStyle();

        public bool SetCellStyle(int rowIndex, int columnIndex, SLStyle style)
        {
            if (rowIndex < 1 || columnIndex < 1)
                return false;
            // The style object itself is stored, so changes made to it after this call still reach
            // the saved file. SpreadsheetLight applies the style's settings as they are at the
            // time of the call.
            current.Styles[(rowIndex, columnIndex)] = style;
            return true;
        }

        /// <summary>Widens each column of the range to its longest text.</summary>
        public void AutoFitColumn(int startColumnIndex, int endColumnIndex)
        {
            for (int column = Math.Max(1, startColumnIndex); column <= endColumnIndex; column++)
            {
                int longest = current.Values.Where(x => x.Key.Column == column).Select(x => x.Value.Length).DefaultIfEmpty(0).Max();
                // The width here is the text's character count plus two, with a minimum of 8.43.
                // SpreadsheetLight instead measures the text with the cell's font.
                current.Widths[column] = Math.Max(8.43, longest + 2);
            }
        }

        public void SaveAs(string filePath)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook(new Sheets());
                List<SLStyle> styles = sheets.SelectMany(x => x.Styles.Values).Distinct().ToList();
                workbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = BuildStylesheet(styles);
                uint sheetId = 1;
                foreach (SLSheet sheet in sheets)
                {
                    WorksheetPart part = workbookPart.AddNewPart<WorksheetPart>();
                    Worksheet worksheet = new Worksheet();
                    if (sheet.Widths.Count > 0)
                        worksheet.Append(new Columns(sheet.Widths.Select(x => new Column { Min = (uint)x.Key, Max = (uint)x.Key, Width = x.Value, CustomWidth = true })));
                    SheetData data = new SheetData();
                    foreach (var row in sheet.Values.Keys.Concat(sheet.Styles.Keys).Distinct().OrderBy(x => x.Row).ThenBy(x => x.Column).GroupBy(x => x.Row))
                    {
                        Row xmlRow = new Row { RowIndex = (uint)row.Key };
                        foreach (var address in row)
                        {
                            Cell cell = new Cell { CellReference = ColumnName(address.Column) + address.Row };
                            if (sheet.Values.TryGetValue(address, out string value))
                            {
                                // Every value is written as an inline string, including numbers
                                // read from a loaded file, so those numbers are saved as text.
                                // SpreadsheetLight keeps loaded numbers numeric and puts string
                                // values in the shared string table.
                                cell.DataType = CellValues.InlineString;
                                cell.InlineString = new InlineString(new Text(value) { Space = SpaceProcessingModeValues.Preserve });
                            }
                            if (sheet.Styles.TryGetValue(address, out SLStyle style))
                                cell.StyleIndex = (uint)(styles.IndexOf(style) + 1);
                            xmlRow.Append(cell);
                        }
                        data.Append(xmlRow);
                    }
                    worksheet.Append(data);
                    part.Worksheet = worksheet;
                    workbookPart.Workbook.Sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(part), SheetId = sheetId++, Name = sheet.Name });
                }
                workbookPart.Workbook.Save();
            }
        }

        private static Stylesheet BuildStylesheet(List<SLStyle> styles)
        {
            // Index 0 of each list is the default; fills 0 and 1 are the two that Excel reserves.
            Fills fills = new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 }));
            Borders borders = new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()));
            CellFormats formats = new CellFormats(new CellFormat());
            foreach (SLStyle style in styles)
            {
                PatternFill pattern = new PatternFill { PatternType = style.Fill.Pattern };
                if (style.Fill.Pattern != PatternValues.None)
                {
                    pattern.ForegroundColor = new ForegroundColor { Rgb = HexColor(style.Fill.Foreground) };
                    pattern.BackgroundColor = new BackgroundColor { Rgb = HexColor(style.Fill.Background) };
                }
                fills.Append(new Fill(pattern));
                borders.Append(new Border(
                    new LeftBorder { Style = style.Border.LeftBorder.BorderStyle },
                    new RightBorder { Style = style.Border.RightBorder.BorderStyle },
                    new TopBorder { Style = style.Border.TopBorder.BorderStyle },
                    new BottomBorder { Style = style.Border.BottomBorder.BorderStyle },
                    new DiagonalBorder()));
                formats.Append(new CellFormat { FillId = (uint)fills.ChildElements.Count - 1, BorderId = (uint)borders.ChildElements.Count - 1, ApplyFill = true, ApplyBorder = true });
            }
            return new Stylesheet(new Fonts(new Font()), fills, borders, formats);
        }

        private static HexBinaryValue HexColor(Color color) => new HexBinaryValue(string.Format("FF{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B));

        private static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        private static (int, int) ParseReference(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
                column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
            return (int.Parse(reference.Substring(i)), column);
        }

        public void Dispose() { }
    }
}
