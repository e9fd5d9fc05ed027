// Stand-in for the DevExpress grid's total summary of a column with its value.
namespace DevExpress.Xpf.Grid
{
    public class GridTotalSummaryData
    {
        public object Value { get; set; }
    }
}
