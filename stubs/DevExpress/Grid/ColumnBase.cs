// Plain stand-in for the DevExpress column base: the field a column shows.
namespace DevExpress.Xpf.Grid
{
    public class ColumnBase
    {
        public string FieldName { get; set; }

        /// <summary>
        /// The caption the column's header shows.
        /// </summary>
        public virtual object HeaderCaption => null;
    }
}
