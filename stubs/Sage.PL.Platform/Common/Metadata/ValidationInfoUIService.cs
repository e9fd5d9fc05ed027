// Stand-in for the host's window of validation messages (Sage.PL.Common.Metadata.API): no window is
// shown; it keeps the messages in the order it shows them, and is closed at once with OK.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;

namespace Sage.PL.Common.Metadata.API.DTO
{
    /// <summary>
    /// A path of a form's data.
    /// </summary>
    public class XPath
    {
        public XPath(string path)
        {
            this.Path = path;
        }

        public string Path { get; }

        public override string ToString() => this.Path;
    }

    /// <summary>
    /// A message about a field of a form.
    /// </summary>
    public class DataFieldMessage
    {
        public XPath XPath { get; set; }

        public MessageSeverity Type { get; set; }

        public string Message { get; set; }
    }
}

namespace Sage.PL.Common.Metadata.API.Enums
{
    public enum MessagesSortOrder
    {
        None,
        SortByDataFieldMessageTypeDescending
    }
}

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// Shows validation messages; a click on one calls <c>changeFocus</c> with its field.
    /// </summary>
    public interface IValidationInfoUIService
    {
        void Show(List<DataFieldMessage> messages, Action<XPath> changeFocus, Action<MessageResult> finished, bool modal, string title, MessagesSortOrder sortOrder);
    }

    public class ValidationInfoUIService : IValidationInfoUIService
    {
        public string Title { get; private set; }

        public List<DataFieldMessage> Shown { get; private set; }

        public void Show(List<DataFieldMessage> messages, Action<XPath> changeFocus, Action<MessageResult> finished, bool modal, string title, MessagesSortOrder sortOrder)
        {
            this.Title = title;
            this.Shown = sortOrder == MessagesSortOrder.SortByDataFieldMessageTypeDescending ? messages.OrderByDescending(m => m.Type).ToList() : messages.ToList();
            finished?.Invoke(MessageResult.OK);
        }
    }
}
