// Stand-in for DevExpress.Utils.FormatType: how a value is formatted.
namespace DevExpress.Utils
{
    public enum FormatType
    {
        None,
        Numeric,
        Custom
    }
}
