// Stand-in for the DevExpress grid's row validation: the row checked and the verdict its handler
// sets.
using System;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Grid
{
    public class GridRowValidationEventArgs : EventArgs
    {
        public object Row { get; }

        public bool IsValid { get; set; } = true;

        public ErrorType ErrorType { get; set; }

        public object ErrorContent { get; set; }
    }

    public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        None,
        Critical
    }
}
