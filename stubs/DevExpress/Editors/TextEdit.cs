// Stand-in for the DevExpress text editor.
namespace DevExpress.Xpf.Editors
{
    public class TextEdit : BaseEdit
    {
    }
}
