// Plain stand-in for the DevExpress grid look-up editor.
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public class LookUpEdit : LookUpEditBase
    {
    }
}
