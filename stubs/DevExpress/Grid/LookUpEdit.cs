// Plain stand-in for the DevExpress grid look-up editor: a drop-down whose popup shows a grid.
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid.LookUp
{
    public class LookUpEdit : LookUpEditBase
    {
        private GridControl gridControl;

        /// <summary>
        /// The grid of the popup (the root of <see cref="PopupBaseEdit.PopupContentTemplate"/>, when it is one), over the editor's items.
        /// </summary>
        public GridControl GetGridControl()
        {
            this.gridControl ??= this.PopupContentTemplate?.LoadContent() as GridControl ?? new GridControl();
            this.gridControl.ItemsSource = this.ItemsSource;
            return this.gridControl;
        }

        /// <summary>
        /// A key pressed in the editor; <c>true</c> when the editor took it.
        /// </summary>
        protected virtual bool ProcessVisualClientKeyDown(KeyEventArgs e) => e.Handled;

        protected virtual bool ProcessVisualClientPreviewKeyDown(KeyEventArgs e) => e.Handled;
    }
}
