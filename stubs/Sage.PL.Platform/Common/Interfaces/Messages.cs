// Stand-in for the host platform's messages, results and telemetry (Sage.PL.Common.Interfaces).
using System.Collections.Generic;
using System.Linq;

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
        Ok = OK,
        MBResultOK = OK,
        MBResultCancel = Cancel,
        MBResultYes = Yes,
        MBResultNo = No
    }

    /// <summary>
    /// The buttons a popup offers.
    /// </summary>
    public enum PossibleResults
    {
        Ok,
        OkCancel,
        YesNo,
        Accept,
        YesNoCancel,
        MBResultYesNoCancel = YesNoCancel
    }

    /// <summary>
    /// The kind of a message (its icon).
    /// </summary>
    public enum MessageType
    {
        Information,
        Question,
        Warning,
        Error,
        MBQuestion = Question
    }

    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IShowMessage
    {
        void ShowError(string message, object owner = null);

        void ShowError(string message, string caption);

        MessageResult ShowQuestion(string question);

        MessageResult ShowQuestion(string question, string caption);

        MessageResult ShowQuestion(string question, string caption, object owner);

        MessageResult ShowMessage(string message, string caption, PossibleResults buttons, MessageType type, MessageResult defaultResult, object owner = null);
    }

    /// <summary>
    /// Keeps the errors it shows; a question or message answers <see cref="Answer"/>.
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

        public void ShowError(string message, string caption) => this.ShowError(message, (object)null);

        public MessageResult ShowQuestion(string question) => this.Answer;

        public MessageResult ShowQuestion(string question, string caption) => this.Answer;

        public MessageResult ShowQuestion(string question, string caption, object owner) => this.Answer;

        MessageResult IShowMessage.ShowMessage(string message, string caption, PossibleResults buttons, MessageType type, MessageResult defaultResult, object owner)
            => this.Answer;
    }

    /// <summary>
    /// Records what the user did.
    /// </summary>
    public interface ITelemetryService
    {
        void TrackPageView(string pageName, Dictionary<string, string> properties);
    }

    /// <summary>
    /// Records what the user did, at most a given number of times for a page name.
    /// </summary>
    public interface ITelemetryLimitedService
    {
        void TrackLimitedQuantityPageView(string pageName, int limit, Dictionary<string, string> properties);
    }

    /// <summary>
    /// Keeps the views it was told of.
    /// </summary>
    public class TelemetryService : ITelemetryService, ITelemetryLimitedService
    {
        public List<KeyValuePair<string, Dictionary<string, string>>> PageViews { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public void TrackPageView(string pageName, Dictionary<string, string> properties)
        {
            lock (this.PageViews)
            {
                this.PageViews.Add(new KeyValuePair<string, Dictionary<string, string>>(pageName, properties));
            }
        }

        public void TrackLimitedQuantityPageView(string pageName, int limit, Dictionary<string, string> properties)
        {
            lock (this.PageViews)
            {
                if (this.PageViews.Count(v => v.Key == pageName) < limit)
                {
                    this.PageViews.Add(new KeyValuePair<string, Dictionary<string, string>>(pageName, properties));
                }
            }
        }
    }
}
