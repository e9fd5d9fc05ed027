// Plain stand-in for the DevExpress spreadsheet workbook (DevExpress.Spreadsheet): its sheets; it
// saves each sheet as tab-separated text of its cells' values (a "*" before a bold row), not as an
// xlsx document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Xlsx
    }

    public class Workbook
    {
        public List<Worksheet> Worksheets { get; } = new List<Worksheet> { new Worksheet { Name = "Sheet1" } };

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            var lines = new List<string>();
            foreach (Worksheet sheet in this.Worksheets)
            {
                lines.Add("[" + sheet.Name + "]");
                int columnCount = sheet.GetUsedRange().ColumnCount;
                for (int row = 0; row < sheet.Rows.Cells.Count; row++)
                {
                    Dictionary<int, Cell> cells = sheet.Rows.Cells[row];
                    string text = string.Join("\t", Enumerable.Range(0, columnCount).Select(column => cells.TryGetValue(column, out Cell cell) ? Convert.ToString(cell.Value) : string.Empty));
                    lines.Add((sheet.Rows[row].Font.Bold ? "*" : string.Empty) + text);
                }
            }

            File.WriteAllLines(fileName, lines);
        }
    }

    /// <summary>
    /// The format of a row.
    /// </summary>
    public class Row
    {
        public SpreadsheetFont Font { get; } = new SpreadsheetFont();
    }
}
