// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Controls.DynamicDialogs.Extensions): the
// ready error and summary dialogs, built with the provider's builder and shown modal with OK.
using System;
using System.Linq;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Tools;

namespace Sage.PL.Common.Controls.DynamicDialogs.Extensions
{
    public static class DynamicDialogProviderExtensions
    {
        public static void ShowErrorDialog(this IDynamicDialogProvider provider, string title, Exception exception, params SummaryInformation[] details)
            => Show(provider, title, new[] { new SummaryInformation(MessageType.Error, exception.GetMessage()) }.Concat(details).ToArray());

        public static void ShowErrorDialog(this IDynamicDialogProvider provider, string title, string[] errors)
            => Show(provider, title, errors.Select(e => new SummaryInformation(MessageType.Error, e)).ToArray());

        public static void ShowSummaryDialog(this IDynamicDialogProvider provider, string title, SummaryInformation summaryInformation)
            => Show(provider, title, summaryInformation);

        private static void Show(IDynamicDialogProvider provider, string title, params SummaryInformation[] informations)
        {
            provider.CreateBuilder().SetTitle(title).AddSummaryInformations(informations).AddButtons(DialogButton.OK.SetDefault()).CreateDialog().ShowDialog(true);
        }
    }
}
