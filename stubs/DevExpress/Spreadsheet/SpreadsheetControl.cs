// Plain stand-in for the DevExpress WPF spreadsheet control (DevExpress.Xpf.Spreadsheet): it holds
// one worksheet and counts its open updates; drawing does nothing.
using System.Windows.Controls;
using DevExpress.Spreadsheet;

namespace DevExpress.Xpf.Spreadsheet
{
    public class SpreadsheetControl : Control
    {
        public Worksheet ActiveWorksheet { get; } = new Worksheet();

        /// <summary>
        /// Updates begun and not yet ended.
        /// </summary>
        public int UpdateLevel { get; private set; }

        public void BeginUpdate() => this.UpdateLevel++;

        public void EndUpdate() => this.UpdateLevel--;
    }
}
