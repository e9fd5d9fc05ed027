// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Controls.DynamicDialogs): no window is
// shown. The provider keeps the dialogs shown; a modal dialog is closed at once with the button
// its caller (a test, the example host) set in Answer, whose callback runs before ShowDialog
// returns; a modeless one stays open until its caller clicks a button. A progress bar keeps the
// values reported to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;

namespace Sage.PL.Common.Controls.DynamicDialogs.Common
{
    public class DynamicDialogProvider : IDynamicDialogProvider
    {
        /// <summary>
        /// The button (OK, Cancel, Break) a modal dialog is closed with; null closes it without a button.
        /// </summary>
        public string Answer { get; set; }

        public List<DynamicDialog> Shown { get; } = new List<DynamicDialog>();

        public IDynamicDialogBuilder CreateBuilder() => new DynamicDialogBuilder(this);

        private class DynamicDialogBuilder : IDynamicDialogBuilder
        {
            private readonly DynamicDialog dialog;

            public DynamicDialogBuilder(DynamicDialogProvider provider)
            {
                this.dialog = new DynamicDialog(provider);
            }

            public IDynamicDialogBuilder SetTitle(string title)
            {
                this.dialog.Title = title;
                return this;
            }

            public IDynamicDialogBuilder AddSummaryInformation(MessageType messageType, string text)
                => this.AddSummaryInformations(new[] { new SummaryInformation(messageType, text) });

            public IDynamicDialogBuilder AddSummaryInformations(IEnumerable<SummaryInformation> summaryInformations)
            {
                this.dialog.Informations.AddRange(summaryInformations);
                return this;
            }

            public IDynamicDialogBuilder AddProgressBar(IProgressChangeRequested progress, Func<ProgressBarConfiguration, ProgressBarConfiguration> configure)
            {
                configure(new ProgressBarConfiguration());
                progress.ProgressChangeRequested += (sender, e) => { lock (this.dialog.Progress) this.dialog.Progress.Add(e.Progress); };
                return this;
            }

            public IDynamicDialogBuilder AddButtons(params DialogButton[] buttons)
            {
                this.dialog.Buttons.AddRange(buttons);
                return this;
            }

            public IDynamicDialog CreateDialog() => this.dialog;
        }
    }

    public class DynamicDialog : IDynamicDialog
    {
        private readonly DynamicDialogProvider provider;

        public DynamicDialog(DynamicDialogProvider provider)
        {
            this.provider = provider;
        }

        public string Title { get; set; }

        public List<SummaryInformation> Informations { get; } = new List<SummaryInformation>();

        public List<DialogButton> Buttons { get; } = new List<DialogButton>();

        /// <summary>
        /// The values reported to the progress bar.
        /// </summary>
        public List<int> Progress { get; } = new List<int>();

        public bool IsModal { get; private set; }

        /// <summary>
        /// The texts of the messages.
        /// </summary>
        public IEnumerable<string> Texts => this.Informations.Select(i => i.Text);

        public void ShowDialog(bool modal, Size? size = null, bool resizable = false, bool topmost = false, bool showInTaskbar = false)
        {
            this.IsModal = modal;
            lock (this.provider.Shown)
                this.provider.Shown.Add(this);
            if (modal)
                this.Click(this.provider.Answer);
        }

        /// <summary>
        /// Clicks the button of that kind, when the dialog has one.
        /// </summary>
        public void Click(string button) => this.Buttons.FirstOrDefault(b => b.Name == button)?.Click?.Invoke(this);
    }
}
