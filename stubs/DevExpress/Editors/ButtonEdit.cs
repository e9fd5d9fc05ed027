// Plain stand-in for the DevExpress button editor: a text editor with buttons.
namespace DevExpress.Xpf.Editors
{
    public class ButtonEdit : TextEdit
    {
    }
}
