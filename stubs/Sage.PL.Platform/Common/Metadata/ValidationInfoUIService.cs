// Stand-in for the host platform's validation window (Sage.PL.Common.Metadata.API.Services): no
// window is shown; the messages are kept and the window answers with the result its caller set.
using System;
using System.Collections.Generic;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// Shows a form's validation messages.
    /// </summary>
    public interface IValidationInfoUIService
    {
        void Show(List<DataFieldMessage> messages, Action<object> changeFocus, Action<MessageResult> finished, bool modal, string title);
    }

    public class ValidationInfoUIService : IValidationInfoUIService
    {
        public List<DataFieldMessage> Shown { get; } = new List<DataFieldMessage>();

        public MessageResult Answer { get; set; } = MessageResult.OK;

        public void Show(List<DataFieldMessage> messages, Action<object> changeFocus, Action<MessageResult> finished, bool modal, string title)
        {
            this.Shown.AddRange(messages ?? new List<DataFieldMessage>());
            finished?.Invoke(this.Answer);
        }
    }
}
