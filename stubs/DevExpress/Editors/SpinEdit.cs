// Stand-in for the DevExpress number editor (DevExpress.Xpf.Editors): its value as text, the caret
// and the selected text.
namespace DevExpress.Xpf.Editors
{
    public class SpinEdit : BaseEdit
    {
        public bool IsEditorActive { get; set; } = true;

        /// <summary>
        /// The value as shown.
        /// </summary>
        public string DisplayText => this.EditValue?.ToString() ?? string.Empty;

        public int CaretIndex { get; set; }

        public string SelectedText { get; private set; } = string.Empty;

        public void SelectAll()
        {
            this.SelectedText = this.DisplayText;
        }
    }
}
