// Plain stand-in for the host's card index clipboard copier (Sage.PL.Common.Controls.Helpers): it
// reads the rows of the source and gives them as tab-separated text.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Sage.PL.Common.Controls.Helpers
{
    /// <summary>
    /// What the grid shows: its columns, filter and sort order.
    /// </summary>
    public class RawDataUseParameters
    {
        public IEnumerable<string> Columns { get; set; }

        public string Where { get; set; }

        public IEnumerable<string> ColumnsToSort { get; set; }

        public IEnumerable<string> ColumnsSortedDescending { get; set; }
    }

    public class CardIndexClipboardCopier
    {
        protected readonly ICardIndexQueryableSource queryableSource;
        private readonly int textInitialCapacity;

        public CardIndexClipboardCopier(ICardIndexQueryableSource queryableSource, int textInitialCapacity)
        {
            this.queryableSource = queryableSource;
            this.textInitialCapacity = textInitialCapacity;
        }

        /// <summary>
        /// The rows as text: a header line of the columns, then one tab-separated line a row.
        /// </summary>
        public string GetText(RawDataUseParameters rawDataUseParameters)
        {
            DataTable table = this.ReadDataTable(rawDataUseParameters);
            var text = new StringBuilder(this.textInitialCapacity);
            text.AppendLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
            {
                text.AppendLine(string.Join("\t", row.ItemArray));
            }

            return text.ToString();
        }

        protected virtual DataTable ReadDataTable(RawDataUseParameters rawDataUseParameters)
            => this.queryableSource.GetDataTable(rawDataUseParameters.Columns, rawDataUseParameters.Where,
                rawDataUseParameters.ColumnsToSort, rawDataUseParameters.ColumnsSortedDescending, null);
    }
}
