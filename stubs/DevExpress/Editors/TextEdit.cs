// Plain stand-in for the DevExpress text, button, date and combo box editors (DevExpress.Xpf.Editors):
// each keeps its value; drawing does nothing.
namespace DevExpress.Xpf.Editors
{
    public class TextEdit : BaseEdit
    {
    }

    public class ButtonEdit : TextEdit
    {
    }

    public class DateEdit : PopupBaseEdit
    {
    }

    public class ComboBoxEdit : LookUpEditBase
    {
    }
}
