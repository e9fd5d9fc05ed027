// Stand-in for the host's window of validation messages (Sage.PL.Common.Metadata.API.Services); the
// host hands it in.
using System;
using System.Collections.Generic;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IValidationInfoUIService
    {
        /// <summary>
        /// Shows the messages; <paramref name="changeFocus"/> is called for a message the user clicks, <paramref name="finished"/> when the window closes.
        /// </summary>
        void Show(List<DataFieldMessage> messages, Action<XPath> changeFocus, Action<MessageResult> finished, bool modal, string title,
            MessagesSortOrder sortOrder = MessagesSortOrder.None);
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
