// Stand-in for DevExpress.Data's summary steps and unbound column kinds.
namespace DevExpress.Data
{
    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize
    }

    public enum UnboundColumnType
    {
        Bound,
        Decimal,
        String
    }
}
