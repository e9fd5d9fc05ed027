// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): how a dialog's
// progress bar shows the progress and when the dialog closes.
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
        public ProgressBarMode Mode { get; private set; }

        /// <summary>
        /// How long the dialog stays open after the progress reached 100; null keeps it open.
        /// </summary>
        public TimeSpan? CloseAfterFinished { get; private set; }

        public ProgressBarConfiguration CloseDialogAfterFinished(TimeSpan delay)
        {
            this.CloseAfterFinished = delay;
            return this;
        }

        public ProgressBarConfiguration SetProgressBarMode(ProgressBarMode mode)
        {
            this.Mode = mode;
            return this;
        }
    }
}
