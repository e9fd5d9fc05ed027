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
        Accept,
        Yes = 16,
        No = 32,
        Cancel = 64
    }

    public enum MessageType
    {
        Information,
        Warning,
        Error,
        Question
    }

    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IShowMessage
    {
        void ShowError(string message);

        MessageResult ShowMessage(string message, string caption, PossibleResults possibleResults, MessageType messageType, MessageResult defaultResult);
    }

    /// <summary>
    /// Keeps the messages shown; a question is answered with <see cref="Answer"/> when its caller set one, else with its default.
    /// </summary>
    public class ShowMessage : IShowMessage
    {
        public List<string> Messages { get; } = new List<string>();

        public MessageResult? Answer { get; set; }

        public void ShowError(string message)
        {
            lock (this.Messages)
            {
                this.Messages.Add(message);
            }
        }

        MessageResult IShowMessage.ShowMessage(string message, string caption, PossibleResults possibleResults, MessageType messageType, MessageResult defaultResult)
        {
            this.ShowError(message);
            return this.Answer ?? defaultResult;
        }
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
