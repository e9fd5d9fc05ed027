// Plain stand-in for the DevExpress spreadsheet (DevExpress.Spreadsheet): a workbook of sheets with
// the values, bold rows and number formats of their cells; it saves each sheet as tab-separated
// text (a "*" before a bold row), not as an xlsx document.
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
                int rowCount = sheet.Cells.Keys.Select(k => k.Row + 1).DefaultIfEmpty(0).Max();
                int columnCount = sheet.Cells.Keys.Select(k => k.Column + 1).DefaultIfEmpty(0).Max();
                for (int row = 0; row < rowCount; row++)
                {
                    string text = string.Join("\t", Enumerable.Range(0, columnCount).Select(column => sheet.Cells.TryGetValue((row, column), out Cell cell) ? Convert.ToString(cell.Value) : string.Empty));
                    lines.Add((sheet.Rows[row].Font.Bold ? "*" : string.Empty) + text);
                }
            }

            File.WriteAllLines(fileName, lines);
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }

        public CellCollection Cells { get; } = new CellCollection();

        public RowCollection Rows { get; } = new RowCollection();

        public ColumnCollection Columns { get; } = new ColumnCollection();
    }

    public class Cell
    {
        public object Value { get; set; }
    }

    public class CellCollection : Dictionary<(int Row, int Column), Cell>
    {
        public Cell this[int row, int column]
        {
            get
            {
                if (!this.TryGetValue((row, column), out Cell cell))
                {
                    cell = new Cell();
                    this[(row, column)] = cell;
                }

                return cell;
            }
        }
    }

    public class SpreadsheetFont
    {
        public bool Bold { get; set; }
    }

    public class Row
    {
        public SpreadsheetFont Font { get; } = new SpreadsheetFont();
    }

    public class RowCollection
    {
        private readonly Dictionary<int, Row> rows = new Dictionary<int, Row>();

        public Row this[int index] => this.rows.TryGetValue(index, out Row row) ? row : this.rows[index] = new Row();
    }

    public class Column
    {
        public string NumberFormat { get; set; }
    }

    public class ColumnCollection
    {
        private readonly Dictionary<int, Column> columns = new Dictionary<int, Column>();

        public Column this[int index] => this.columns.TryGetValue(index, out Column column) ? column : this.columns[index] = new Column();

        /// <summary>
        /// Fits the widths of the columns to their contents; the text saved keeps no widths.
        /// </summary>
        public void AutoFit(int firstIndex, int lastIndex)
        {
        }
    }
}
