// Stand-in for the DevExpress combo box editor: a drop-down list whose value is the chosen item's
// value member.
namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : LookUpEditBase
    {
        /// <summary>
        /// The length of the selected text of the editor.
        /// </summary>
        public int SelectionLength { get; set; }
    }
}
