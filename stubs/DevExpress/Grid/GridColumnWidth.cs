// Stand-in for the DevExpress grid column width.
using System.Globalization;

namespace DevExpress.Xpf.Grid
{
    public struct GridColumnWidth
    {
        public GridColumnWidth(double value)
        {
            this.Value = value;
        }

        public double Value { get; }

        public override string ToString() => this.Value.ToString(CultureInfo.CurrentCulture);
    }
}
