// Stand-in for the host's window of validation messages (Sage.PL.Common.Metadata.API): no window is
// shown; it keeps the messages in the order it shows them, and is closed at once with OK.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class ValidationInfoUIService : IValidationInfoUIService
    {
        public string Title { get; private set; }

        public List<DataFieldMessage> Shown { get; private set; }

        public void Show(List<DataFieldMessage> messages, Action<XPath> changeFocus, Action<MessageResult> finished, bool modal, string title, MessagesSortOrder sortOrder)
        {
            this.Title = title;
            this.Shown = sortOrder == MessagesSortOrder.SortByDataFieldMessageTypeDescending ? messages.OrderByDescending(m => m.Severity).ToList() : messages.ToList();
            finished?.Invoke(MessageResult.OK);
        }
    }
}
