// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): the builder of
// a dialog's title, messages, progress bar and buttons.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public interface IDynamicDialogBuilder
    {
        IDynamicDialogBuilder SetTitle(string title);

        IDynamicDialogBuilder AddSummaryInformation(MessageType messageType, string text);

        IDynamicDialogBuilder AddSummaryInformations(IEnumerable<SummaryInformation> summaryInformations);

        /// <summary>
        /// A progress bar that shows what <paramref name="progress"/> reports.
        /// </summary>
        IDynamicDialogBuilder AddProgressBar(IProgressChangeRequested progress, Func<ProgressBarConfiguration, ProgressBarConfiguration> configure);

        IDynamicDialogBuilder AddButtons(params DialogButton[] buttons);

        IDynamicDialog CreateDialog();
    }
}
