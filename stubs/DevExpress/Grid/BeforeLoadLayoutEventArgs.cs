// Stand-in for the DevExpress grid's layout restore event (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A saved layout is about to be restored; a handler may refuse it.
    /// </summary>
    public class BeforeLoadLayoutEventArgs : EventArgs
    {
        public BeforeLoadLayoutEventArgs(string restoredVersion)
        {
            this.RestoredVersion = restoredVersion;
        }

        public string RestoredVersion { get; }

        public bool Allow { get; set; } = true;
    }

    public delegate void BeforeLoadLayoutEventHandler(object sender, BeforeLoadLayoutEventArgs e);
}
