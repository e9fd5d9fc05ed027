// Stand-in for the host platform's messages, results and telemetry (Sage.PL.Common.Interfaces).
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// The button a message or popup was closed with.
    /// </summary>
    public enum MessageResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Accept,
        Ok = OK
    }

    /// <summary>
    /// The buttons a popup offers.
    /// </summary>
    public enum PossibleResults
    {
        Ok,
        OkCancel,
        YesNo,
        Accept
    }

    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IShowMessage
    {
        void ShowError(string message, object owner = null);

        MessageResult ShowQuestion(string question);
    }

    /// <summary>
    /// Keeps the errors it shows; a question answers <see cref="Answer"/>.
    /// </summary>
    public class ShowMessage : IShowMessage
    {
        public List<string> Errors { get; } = new List<string>();

        public MessageResult Answer { get; set; } = MessageResult.No;

        public void ShowError(string message, object owner = null)
        {
            lock (this.Errors)
            {
                this.Errors.Add(message);
            }
        }

        public MessageResult ShowQuestion(string question) => this.Answer;
    }

    /// <summary>
    /// Records what the user did.
    /// </summary>
    public interface ITelemetryService
    {
        void TrackPageView(string pageName, Dictionary<string, string> properties);
    }

    /// <summary>
    /// Keeps the views it was told of.
    /// </summary>
    public class TelemetryService : ITelemetryService
    {
        public List<KeyValuePair<string, Dictionary<string, string>>> PageViews { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public void TrackPageView(string pageName, Dictionary<string, string> properties)
        {
            lock (this.PageViews)
            {
                this.PageViews.Add(new KeyValuePair<string, Dictionary<string, string>>(pageName, properties));
            }
        }
    }
}
