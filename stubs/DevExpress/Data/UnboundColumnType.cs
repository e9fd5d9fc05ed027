// Stand-in for DevExpress.Data.UnboundColumnType: the value type of a column that no row field binds.
namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        DateTime,
        String,
        Boolean,
        Object
    }
}
