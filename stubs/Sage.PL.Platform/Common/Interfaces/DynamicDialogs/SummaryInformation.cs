// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): one message
// of a dialog.
namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public class SummaryInformation
    {
        public SummaryInformation(MessageType messageType, string text, int maxWidth = 0)
        {
            this.Text = text;
        }

        public string Text { get; }
    }
}
