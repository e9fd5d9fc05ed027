// Plain stand-in for the DevExpress combo box editor.
namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : LookUpEditBase
    {
    }
}
