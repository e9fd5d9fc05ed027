// Plain stand-in for the DevExpress WPF spreadsheet control (DevExpress.Xpf.Spreadsheet): it holds
// one worksheet; drawing, and so batching updates, does nothing.
using System.Windows.Controls;
using DevExpress.Spreadsheet;

namespace DevExpress.Xpf.Spreadsheet
{
    public class SpreadsheetControl : Control
    {
        public Worksheet ActiveWorksheet { get; } = new Worksheet();

        /// <summary>
        /// Nothing is drawn, so there is no redrawing to hold back.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}
