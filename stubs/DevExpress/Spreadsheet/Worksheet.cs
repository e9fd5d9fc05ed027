// Plain stand-in for the DevExpress spreadsheet document model (DevExpress.Spreadsheet): cells kept
// by row, rows that shift down when one is inserted, comments and column widths; grouping rows and
// merging ranges change nothing kept; nothing is drawn or calculated.
using System;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;

namespace DevExpress.Spreadsheet
{
    public enum PageOrientation
    {
        Default,
        Landscape
    }

    public enum SpreadsheetHorizontalAlignment
    {
        General,
        Left,
        Right
    }

    public class SpreadsheetFont
    {
        public bool Bold { get; set; }
    }

    public class Style
    {
        public SpreadsheetFont Font { get; } = new SpreadsheetFont();
    }

    public class Alignment
    {
        public SpreadsheetHorizontalAlignment Horizontal { get; set; }
    }

    public class Cell
    {
        public object Value { get; set; }

        public string NumberFormat { get; set; }

        public Color FillColor { get; set; }

        public SpreadsheetFont Font { get; } = new SpreadsheetFont();

        public Style Style { get; } = new Style();

        public Alignment Alignment { get; } = new Alignment();

        public void SetValue(object value) => this.Value = value;
    }

    public class CellRange
    {
        public int LeftColumnIndex { get; set; }

        public int TopRowIndex { get; set; }

        public int RightColumnIndex { get; set; }

        public int BottomRowIndex { get; set; }

        public int ColumnCount => this.RightColumnIndex - this.LeftColumnIndex + 1;
    }

    public class Comment
    {
        public Cell Cell { get; set; }

        public string Text { get; set; }

        public double Width { get; set; }
    }

    public class SheetView
    {
        public PageOrientation Orientation { get; set; }
    }

    public class WorksheetOutlineOptions
    {
        public bool SummaryRowsBelow { get; set; } = true;
    }

    public class Column
    {
        public double Width { get; set; }

        public string NumberFormat { get; set; }
    }

    /// <summary>
    /// The rows of a sheet: each holds its cells by column index.
    /// </summary>
    public class RowCollection
    {
        private readonly Dictionary<int, Row> rows = new Dictionary<int, Row>();

        internal List<Dictionary<int, Cell>> Cells { get; } = new List<Dictionary<int, Cell>>();

        /// <summary>
        /// The format of the row at the index.
        /// </summary>
        public Row this[int index] => this.rows.TryGetValue(index, out Row row) ? row : this.rows[index] = new Row();

        /// <summary>
        /// Inserts an empty row; the row at the index and those below it move down.
        /// </summary>
        public void Insert(int rowIndex)
        {
            while (this.Cells.Count < rowIndex)
            {
                this.Cells.Add(new Dictionary<int, Cell>());
            }

            this.Cells.Insert(rowIndex, new Dictionary<int, Cell>());
        }

        /// <summary>
        /// Nothing is drawn, so a group of rows (an outline level) is not kept.
        /// </summary>
        public void Group(int first, int last, bool collapse)
        {
        }
    }

    public class CellCollection
    {
        private readonly RowCollection rows;

        internal CellCollection(RowCollection rows)
        {
            this.rows = rows;
        }

        public Cell this[int rowIndex, int columnIndex]
        {
            get
            {
                while (this.rows.Cells.Count <= rowIndex)
                {
                    this.rows.Cells.Add(new Dictionary<int, Cell>());
                }

                Dictionary<int, Cell> row = this.rows.Cells[rowIndex];
                if (!row.TryGetValue(columnIndex, out Cell cell))
                {
                    row[columnIndex] = cell = new Cell();
                }

                return cell;
            }
        }
    }

    public class ColumnCollection
    {
        private readonly Dictionary<int, Column> columns = new Dictionary<int, Column>();

        public Column this[int index] => this.columns.TryGetValue(index, out Column column) ? column : this.columns[index] = new Column();

        /// <summary>
        /// Nothing is measured: a column keeps its width.
        /// </summary>
        public void AutoFit(int first, int last)
        {
        }
    }

    public class CommentCollection : List<Comment>
    {
        public Comment Add(Cell cell, string author, string text)
        {
            var comment = new Comment { Cell = cell, Text = text };
            this.Add(comment);
            return comment;
        }
    }

    public class RangeProvider
    {
        public CellRange FromLTRB(int left, int top, int right, int bottom)
            => new CellRange { LeftColumnIndex = left, TopRowIndex = top, RightColumnIndex = right, BottomRowIndex = bottom };
    }

    public class Worksheet
    {
        public Worksheet()
        {
            this.Cells = new CellCollection(this.Rows);
        }

        public string Name { get; set; } = string.Empty;

        public RowCollection Rows { get; } = new RowCollection();

        public CellCollection Cells { get; }

        public ColumnCollection Columns { get; } = new ColumnCollection();

        public CommentCollection Comments { get; } = new CommentCollection();

        public RangeProvider Range { get; } = new RangeProvider();

        public WorksheetOutlineOptions OutlineOptions { get; } = new WorksheetOutlineOptions();

        public SheetView ActiveView { get; } = new SheetView();

        /// <summary>
        /// Nothing is drawn, so a merged range is not kept; its cells keep their values.
        /// </summary>
        public void MergeCells(CellRange range)
        {
        }

        /// <summary>
        /// From the first column to the last one that holds a cell.
        /// </summary>
        public CellRange GetUsedRange()
        {
            int last = this.Rows.Cells.SelectMany(r => r.Keys).DefaultIfEmpty(0).Max();
            return new CellRange { LeftColumnIndex = 0, TopRowIndex = 0, RightColumnIndex = last, BottomRowIndex = Math.Max(0, this.Rows.Cells.Count - 1) };
        }
    }
}
