// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): a source of
// progress (0-100) that a dialog's progress bar follows.
using System;

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public delegate void ProgressChangeRequestedEventHandler(object sender, ProgressChangeRequestedEventArgs e);

    public class ProgressChangeRequestedEventArgs : EventArgs
    {
        public ProgressChangeRequestedEventArgs(int progress)
        {
            this.Progress = progress;
        }

        public int Progress { get; }
    }

    public interface IProgressChangeRequested
    {
        event ProgressChangeRequestedEventHandler ProgressChangeRequested;
    }
}
