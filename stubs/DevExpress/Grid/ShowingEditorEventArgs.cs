// Stand-in for the DevExpress grid's cell editor event (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    public class ShowingEditorEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);
}
