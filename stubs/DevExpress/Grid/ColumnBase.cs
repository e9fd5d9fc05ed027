// Plain stand-in for the DevExpress column base: the field a column shows.
namespace DevExpress.Xpf.Grid
{
    public class ColumnBase
    {
        public string FieldName { get; set; }
    }
}
