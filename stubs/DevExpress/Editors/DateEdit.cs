// Plain stand-in for the DevExpress date editor.
namespace DevExpress.Xpf.Editors
{
    public class DateEdit : PopupBaseEdit
    {
    }
}
