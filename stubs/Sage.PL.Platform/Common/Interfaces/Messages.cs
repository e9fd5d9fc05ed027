// Stand-in for the host platform's messages, results and telemetry (Sage.PL.Common.Interfaces):
// messages are kept, not shown; a question answers with the value its caller (a test, the example
// host) set.
using System.Collections.Generic;
using Sage.PL.Common.Interfaces.Validation;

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
    /// The kind and buttons of a message.
    /// </summary>
    public enum MessageType
    {
        OK,
        OKCancel,
        Warning,
        Error
    }

    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IShowMessage
    {
        void ShowError(string message, string title = null);

        MessageResult ShowMessage(string message, string title, PossibleResults possibleResults, MessageType messageType, MessageResult defaultResult);

        MessageResult ShowQuestion(string message);

        MessageResult ShowValidationResultInfo(string title, ValidationResult validationResult, string caption, string okText, string cancelText, MessageType messageType, MessageResult defaultResult);
    }

    public class ShowMessageService : IShowMessage
    {
        /// <summary>
        /// The texts of the messages shown.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// The answer to every question.
        /// </summary>
        public MessageResult Answer { get; set; }

        public void ShowError(string message, string title = null) => this.Keep(message);

        public MessageResult ShowMessage(string message, string title, PossibleResults possibleResults, MessageType messageType, MessageResult defaultResult) => this.Keep(message);

        public MessageResult ShowQuestion(string message) => this.Keep(message);

        public MessageResult ShowValidationResultInfo(string title, ValidationResult validationResult, string caption, string okText, string cancelText, MessageType messageType, MessageResult defaultResult)
            => this.Keep(string.Join("\n", validationResult.Errors) + string.Join("\n", validationResult.Warnings));

        private MessageResult Keep(string message)
        {
            lock (this.Messages)
            {
                this.Messages.Add(message);
            }

            return this.Answer;
        }
    }

    /// <summary>
    /// Shows that the application is busy.
    /// </summary>
    public interface IAppBusyUIService
    {
        void ShowAppBusy(string message);

        void HideAppBusy();
    }

    /// <summary>
    /// Keeps whether the application is shown busy.
    /// </summary>
    public class AppBusyUIService : IAppBusyUIService
    {
        public bool IsBusy { get; private set; }

        public void ShowAppBusy(string message) => this.IsBusy = true;

        public void HideAppBusy() => this.IsBusy = false;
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
