// Stand-in for the host platform's messages, results and telemetry (Sage.PL.Common.Interfaces):
// messages are kept, not shown; a question answers with the value its caller (a test, the example
// host) set.
using System.Collections.Generic;
using System.Linq;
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
        Yes = 16,
        No = 32,
        Cancel = 64,
        YesNoCancel = Yes | No | Cancel,
        MBResultYesNoCancel = YesNoCancel
    }

    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IShowMessage
    {
        void ShowMessage(string message, string caption = null);

        MessageResult ShowMessage(string message, string caption, PossibleResults possibleResults, MessageType messageType, MessageResult defaultResult, object owner = null);

        void ShowWarning(string message, string caption = null);

        void ShowError(string message, string caption = null);

        void ShowError(string message, object owner);

        MessageResult ShowQuestion(string message, string caption = null);

        MessageResult ShowQuestion(string message, string caption, object owner);

        MessageResult ShowValidationResultInfo(string title, ValidationResult validationResult, string caption, string okText, string cancelText, MessageType messageType, MessageResult defaultResult);
    }

    /// <summary>
    /// Keeps the messages it was given; a question is answered with <see cref="Answer"/>.
    /// </summary>
    public class ShowMessage : IShowMessage
    {
        public MessageResult Answer { get; set; } = MessageResult.Yes;

        public List<string> Messages { get; } = new List<string>();

        void IShowMessage.ShowMessage(string message, string caption) => this.Messages.Add(message);

        public MessageResult ShowQuestion(string message, string caption = null) => ((IShowMessage)this).ShowMessage(message, caption, PossibleResults.YesNo, default, MessageResult.No);

        MessageResult IShowMessage.ShowMessage(string message, string caption, PossibleResults possibleResults, MessageType messageType, MessageResult defaultResult, object owner)
        {
            this.Messages.Add(message);
            return this.Answer;
        }

        public void ShowWarning(string message, string caption = null) => this.Messages.Add(message);

        public void ShowError(string message, string caption = null) => this.Messages.Add(message);

        public void ShowError(string message, object owner) => this.Messages.Add(message);

        public MessageResult ShowQuestion(string message, string caption, object owner) => this.ShowQuestion(message, caption);

        public MessageResult ShowValidationResultInfo(string title, ValidationResult validationResult, string caption, string okText, string cancelText, MessageType messageType, MessageResult defaultResult)
            => ((IShowMessage)this).ShowMessage(string.Join("\n", validationResult.Errors.Concat(validationResult.Warnings)), caption, PossibleResults.OkCancel, messageType, defaultResult);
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
        void TrackPageView(string pageName, IDictionary<string, string> properties);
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
        public List<KeyValuePair<string, IDictionary<string, string>>> PageViews { get; } = new List<KeyValuePair<string, IDictionary<string, string>>>();

        public void TrackPageView(string pageName, IDictionary<string, string> properties)
        {
            lock (this.PageViews)
            {
                this.PageViews.Add(new KeyValuePair<string, IDictionary<string, string>>(pageName, properties));
            }
        }

        public void TrackLimitedQuantityPageView(string pageName, int limit, Dictionary<string, string> properties)
        {
            lock (this.PageViews)
            {
                if (this.PageViews.Count(v => v.Key == pageName) < limit)
                {
                    this.PageViews.Add(new KeyValuePair<string, IDictionary<string, string>>(pageName, properties));
                }
            }
        }
    }
}
