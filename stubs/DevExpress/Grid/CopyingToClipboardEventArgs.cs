// Stand-in for the DevExpress grid's copy event: a handler that marks it handled replaces the copy (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    public class CopyingToClipboardEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void CopyingToClipboardEventHandler(object sender, CopyingToClipboardEventArgs e);
}
