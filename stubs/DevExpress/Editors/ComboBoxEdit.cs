// Stand-in for DevExpress.Xpf.Editors.ComboBoxEdit: a drop-down list whose value is the chosen item.
namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : LookUpEditBase
    {
    }
}
