// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): how a dialog's
// progress bar shows the progress.
using System;

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public enum ProgressBarMode
    {
        Indeterminate,
        DisplayPercentage
    }

    public class ProgressBarConfiguration
    {
        public ProgressBarConfiguration CloseDialogAfterFinished(TimeSpan delay) => this;

        public ProgressBarConfiguration SetProgressBarMode(ProgressBarMode mode) => this;
    }
}
